/*
 * Declares three checks on a list of DimensionFilter: against a Budget, for duplicate names within
 * the list, and against budget record requests.
 */
using Dorlavex.Master.BFP.Models;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Databases.BFP
{
    public interface IDimensionFiltersValidator
    {
        void ValidateForInvalidDimensionNames(Budget budget, List<DimensionFilter> dimensionFilters);

        void ValidateNoDuplicateDimensionFilterNames(List<DimensionFilter> dimensionFilters);

        /// <summary>
        /// BudgetRecordRequest is written with its full namespace because Dorlavex.Models.BFP is
        /// not imported at the top of the file.
        /// </summary>
        void ValidateBudgetUpdateRecordsAreForSpecifiedDimensionFilters(
            List<Dorlavex.Models.BFP.BudgetRecordRequest> budgetRecords, List<DimensionFilter> dimensionFilters
        );
    }
}
