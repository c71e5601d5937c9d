/*
 * Holds budget metadata read from and written to JSON: a custom period type name and a
 * BudgetPeriodType.
 */
using Newtonsoft.Json;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.Models.Project
{
    public class BfpMetadata
    {
        /// <summary>
        /// This is for the Custom period types.
        /// </summary>
        [JsonProperty("customPeriodTypeName")]
        public string CustomPeriodTypeName { get; set; }

        /// <summary>
        /// StringEnumConverter writes the period type as its member name, not its number.
        /// </summary>
        [JsonProperty("periodType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BudgetPeriodType PeriodType { get; set; }
    }
}
