/*
 * Describes a database's metadata for the API. ApiUserDatabaseMetadata is the root. It holds
 * dimensions, each with typed properties, plus period types, statements, measures, streams and the
 * date range. The enum-typed Type members are written as names through StringEnumConverter.
 */
using Dorlavex.Database.Metadata;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Models.API
{
    /// <summary>
    /// Dimension with its parent given both by name and by numeric ID, plus its properties.
    /// </summary>
    public class ApiDatabaseDimension
    {
        public int Id { get; set; }
        public Guid? GlobalID { get; set; }
        public string Name { get; set; }
        public string Parent { get; set; }
        public int ParentID { get; set; }

        public IEnumerable<ApiDatabaseDimensionProperty> Properties { get; set; }
    }

    public class ApiDatabaseDimensionProperty
    {
        public Guid? GlobalID { get; set; }
        public string Format { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Written as the enum member name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Property.DataType Type { get; set; }
    }

    public class ApiDatabasePeriodTypes
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Statement summary. RelevantDimensions is a set, so repeated names collapse.
    /// </summary>
    public class ApiDatabaseStatement
    {
        public int Id { get; set; }
        public Guid GlobalId { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsEnabled { get; set; }
        public ISet<string> RelevantDimensions { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }


    /// <summary>
    /// MinDate and MaxDate are non-nullable, so they are always written. LastVerified here is a
    /// DateTime, not the DateTimeOffset used on the menu item.
    /// </summary>
    public class ApiUserDatabaseMetadata
    {
        public IEnumerable<ApiDatabaseDimension> Dimensions { get; set; }
        public string DisplayName { get; set; }
        public int Id { get; set; }
        public Guid GlobalId { get; set; }
        public bool IsAvailable { get; set; }
        public DateTime MaxDate { get; set; }
        public IEnumerable<Measure> Measures { get; set; }
        public DateTime MinDate { get; set; }
        public IEnumerable<ApiDatabasePeriodTypes> PeriodTypes { get; set; }
        public IEnumerable<ApiDatabaseStatement> Statements { get; set; }
        public IEnumerable<Database.Metadata.Stream> Streams { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ApiUserDatabaseType Type { get; set; }
        public bool IsSuspended { get; set; }
        public DateTime? LastVerified { get; set; }
        public DateTime? LastPostBuildModified { get; set; }
        public string RetainedEarningsCode { get; set; }
    }
}
