/*
 * Grouping ties a database, dimension, generated data, source, item and design together with a
 * modified timestamp. GroupingWithDimensions extends it with a list of dimensions, each carrying
 * its mappings, and can be built by copying a plain Grouping. Integer keys are checked as at least
 * 1, and the Guid and timestamp fields go through RequireNonDefault, all reporting the same
 * REQUIRED_PROPERTY key. The JsonProperty names fix the camel-case JSON keys; Modified keeps the
 * serializer's default name.
 */
using Newtonsoft.Json;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Dorlavex.Master.Models
{
    public class Grouping
    {
        public int ID { get; set; }

        /// <summary>
        /// An unset int is 0, so a range starting at 1 makes a missing key fail; for example
        /// DatabaseID 0 or -5 gives REQUIRED_PROPERTY, while 1 passes.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("databaseId")]
        public int DatabaseID { get; set; }

        [RequireNonDefault(ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("dimensionGlobalId")]
        public Guid DimensionGlobalID { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("appGeneratedDataId")]
        public int AppGeneratedDataID { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("sourceId")]        
        public int SourceID { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("itemId")]
        public int ItemID { get; set; }

        [RequireNonDefault(ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("designId")]
        public Guid DesignID { get; set; }

        [RequireNonDefault(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTimeOffset Modified { get; set; }
    }

    public class GroupingWithDimensions : Grouping
    {
        /// This is not a database entity property
        public List<GroupingDimensionWithMappings> Dimensions { get; set; } = new List<GroupingDimensionWithMappings>();

        public GroupingWithDimensions() { }

        /// <summary>
        /// Copies each scalar property of the given Grouping; Dimensions keeps its fresh empty
        /// list, so callers fill it afterwards. A null model throws NullReferenceException.
        /// </summary>
        public GroupingWithDimensions(Grouping model)
        {
            this.ID = model.ID;
            this.DatabaseID = model.DatabaseID;
            this.DimensionGlobalID = model.DimensionGlobalID;
            this.AppGeneratedDataID = model.AppGeneratedDataID;
            this.SourceID = model.SourceID;
            this.ItemID = model.ItemID;
            this.DesignID = model.DesignID;
            this.Modified = model.Modified;
        }
    }
}
