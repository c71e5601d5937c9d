/*
 * Maps one entity value to a group under a grouping dimension, which is referenced by an ID of at
 * least 1.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class GroupingMapping
    {
        public int ID { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonProperty("groupingDimensionId")]
        public int GroupingDimensionID { get; set; }

        /// <summary>
        /// Both lookaheads run from the start: the first and last characters must be
        /// non-whitespace, so "North" and "North East" pass while " North" or "North " fail.
        /// </summary>
        [MaxLength(255, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        /// Value may not have leading or trailing whitespace
        [RegularExpression(@"(?=^\S)(?=.*\S$).+", ErrorMessage = "INVALID_VALUE")]
        public string Entity { get; set; }

        [MaxLength(255, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        /// Value may not have leading or trailing whitespace
        [RegularExpression(@"(?=^\S)(?=.*\S$).+", ErrorMessage = "INVALID_VALUE")]
        public string Group { get; set; }
    }
}
