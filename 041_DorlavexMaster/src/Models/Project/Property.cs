/*
 * Describes one project property as exchanged in JSON, together with build-time data kept out of
 * serialization. Json.NET calls the parameterless constructor and then sets the properties found
 * in the JSON. That constructor sets a Text type and an empty link list, so these defaults stay
 * whenever the JSON leaves them out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;

using static Shared.Extensions.SqlExtensions;

namespace Dorlavex.Master.Models.Project
{
    public class Property : ILockable, ITitledDesignElement
    {
        public Property()
            : base()
        {
            this.PropType = Dorlavex.Database.Metadata.Property.DataType.Text;
            this.Links = new List<Link>();
        }

        /// <summary>
        /// Pairs a dimension with one of its properties; both are fixed once constructed.
        /// </summary>
        public class ReferenceProperty
        {
            public ReferenceProperty(Dimension dimension, Property property)
            {
                this.Dimension = dimension;
                this.Property = property;
            }

            public Dimension Dimension { get; private set; }
            public Property Property { get; private set; }
        }
        
        [JsonIgnore]
        public List<Mapping> Mappings { get; private set; } = new List<Mapping>();

        /// <summary>
        /// Excluded from both JSON and XML serialization.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public Property.ReferenceProperty BasedOnProperty { get; set; }

        [JsonIgnore]
        public int BuildID { get; set; }

        /// <summary>
        /// Builds the column name from BuildID and quotes it as a SQL identifier; BuildID 7 gives
        /// Cat_7 before quoting.
        /// </summary>
        [JsonIgnore]
        public string QuotedCategoryColumnName => string.Format("Cat_{0}", this.BuildID).QuoteIdentifier();
        
        [JsonProperty("dateFormatCode")]
        public int DateFormatCode { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("globalId")]
        public Guid? GlobalID { get; set; }

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

        [JsonProperty("links")]
        public List<Link> Links { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("propType")]
        public Dorlavex.Database.Metadata.Property.DataType PropType { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
