using Newtonsoft.Json;

namespace Dorlavex.Models.BFP {
    /// <summary>
    ///     Options that correspond to the stream used by the given budget.
    /// </summary>
    public class BudgetStreamOptions {
        /// <summary>
        ///     Indicate whether the upload should use values from the previous period's column
        ///     if no value is already specified.
        /// </summary>
        /// <remarks>This setting has no effect for budgets with a period type of "Year".</remarks>
        [JsonProperty("isBalanceBroughtForward")]
        public bool IsBalanceBroughtForward { get; set; }

        /// <summary>
        ///     Indicate whether the stream should be statistical.
        /// </summary>
        [JsonProperty("isStatistical")]
        public bool IsStatistical { get; set; }
    }

}
