/*
 * Request body for creating a budget. ToBudget combines it with the database identifiers to build
 * the master Budget model.
 */
using Dorlavex.Master.BFP.Models;
using System.Collections.Generic;
using Dorlavex.Identity;

namespace Dorlavex.Models.BFP
{
    public class CreateBudgetRequest
    {
        public string Name { get; set; }
        public BudgetPeriodType? PeriodType { get; set; }
        public string CustomPeriodTypeName { get; set; }
        public List<BudgetDimension> Dimensions { get; set; }
        public List<BudgetMeasure> Measures { get; set; }
        public BudgetOptions Options { get; set; } = new BudgetOptions();

        /// <summary>
        /// Unwraps the typed database ID and GUID with .Value and passes null in both unset
        /// positions. The stream flags come from Options, whose defaults make both false when the
        /// body omits options.
        /// </summary>
        internal global::Dorlavex.Master.BFP.Models.Budget ToBudget(DatabaseId databaseID, DatabaseGuid databaseGlobalId)
        {
            return new global::Dorlavex.Master.BFP.Models.Budget(null, databaseID.Value, databaseGlobalId.Value, null, Name, Dimensions, Measures,
                PeriodType, CustomPeriodTypeName, Options.StreamOptions.IsBalanceBroughtForward, Options.StreamOptions.IsStatistical);
        }
    }
}
