using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// A named dimension within a grouping; values with no mapping fall into the Unclassified
    /// bucket.
    /// </summary>
    public class GroupingDimension
    {
        public int ID { get; set; }

        /// <summary>
        /// 0 means unset and fails validation, so a dimension must be attached to a saved grouping.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("groupingId")]
        public int GroupingID { get; set; }

        /// <summary>
        /// RegularExpressionAttribute must match the whole value: "Region" passes, while " Region",
        /// "Region " and "|Region" fail.
        /// </summary>
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        /// Name may not have leading or trailing whitespace and may not start with a bar
        [RegularExpression(@"(?=^\S)(?=.*\S$)(?!\|).+", ErrorMessage = "INVALID_VALUE")]

        public string Name { get; set; }

        /// <summary>
        /// Same edge rule as Name without the bar ban, so "|Other" passes but "Other " fails.
        /// </summary>
        [MaxLength(255, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        /// Name may not have leading or trailing whitespace
        [RegularExpression(@"(?=^\S)(?=.*\S$).+", ErrorMessage = "INVALID_VALUE")]
        public string Unclassified { get; set; }
    }


    /// <summary>
    /// Dimension plus its mappings; Mappings is never null on construction.
    /// </summary>
    public class GroupingDimensionWithMappings : GroupingDimension
    {
        /// This is not a database entity property
        public List<GroupingMapping> Mappings { get; set; } = new List<GroupingMapping>();

        public GroupingDimensionWithMappings() { }

        /// <summary>
        /// Copies every GroupingDimension field; new fields on the base class must be added here as
        /// well.
        /// </summary>
        public GroupingDimensionWithMappings(GroupingDimension model)
        {
            this.ID = model.ID;
            this.GroupingID = model.GroupingID;
            this.Name = model.Name;
            this.Unclassified = model.Unclassified;
        }
    }
}
