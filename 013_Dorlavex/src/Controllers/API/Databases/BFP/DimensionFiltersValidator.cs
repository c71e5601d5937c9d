/*
 * Three checks on the dimension filters of a budget publish request. Each one returns quietly when
 * the check passes and throws BadRequestException with a readable message when it fails.
 * BudgetsController calls them in the order they appear here.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Models.BFP;
using Shared.Exceptions;

namespace Dorlavex.Controllers.API.Databases.BFP
{
    public class DimensionFiltersValidator : IDimensionFiltersValidator
    {
        public void ValidateForInvalidDimensionNames(Budget budget, List<DimensionFilter> dimensionFilters)
        {
            IEnumerable<string> budgetDimensionNames = budget.Dimensions.Select(dimension => dimension.Name);

            var dimensionsInQuery = dimensionFilters.Select(filter => filter.Dimension).ToList();

            // An empty filter list passes, because All is true on an empty sequence. Names are
            // matched exactly and case-sensitively.
            bool allProvidedDimensionsExistInBudget = dimensionsInQuery.All(dimension => budgetDimensionNames.Contains(dimension));
            if (allProvidedDimensionsExistInBudget) return;

            IEnumerable<string> dimensionsWhichDoNotExist = dimensionsInQuery.Where(dimension => !budgetDimensionNames.Contains(dimension));
            throw new BadRequestException("The following dimensions provided in dimension filters do not exist in the budget: " + string.Join(", ", dimensionsWhichDoNotExist));
        }

        public void ValidateNoDuplicateDimensionFilterNames(List<DimensionFilter> dimensionFilters)
        {
            var dimensionsInQuery = dimensionFilters.Select(filter => filter.Dimension).ToList();
            // Two filters that both name "Region" give a distinct count of 1 against a total of 2,
            // so the request is rejected.
            if (dimensionsInQuery.Distinct().Count()
                .Equals(dimensionsInQuery.Count())) return;

            throw new BadRequestException("There can only be one dimension filter per dimension. You can specify " +
                                          "several values for a dimension using the Filters array.");
        }

        public void ValidateBudgetUpdateRecordsAreForSpecifiedDimensionFilters(List<BudgetRecordRequest> budgetRecords, List<DimensionFilter> dimensionFilters)
        {
            // Only record dimensions that have a filter are restricted, and those must use one of
            // the filter's values. With a Region filter of [North, South], a record with
            // Region=East throws, while the record's other dimensions are not checked. The first
            // failing record stops the whole check.
            budgetRecords.ForEach(record => record.Dimensions.Keys.ToList().ForEach(dimensionName =>
            {
                string dimensionValue = record.Dimensions[dimensionName];
                if (dimensionFilters.Any(filter => filter.Dimension.Equals(dimensionName)))
                {
                    DimensionFilter dimensionFilter = dimensionFilters.Find(filter => filter.Dimension.Equals(dimensionName));
                    if (!dimensionFilter.Filters.Any(filterValue => filterValue.Equals(dimensionValue)))
                    {
                        throw new BadRequestException("Because a filter was specified for the " + dimensionName +
                                                      " dimension, you can only update budgets for records with " + dimensionName + " dimension values in the filter: " +
                                                      string.Join(", ", dimensionFilter.Filters));
                    }
                }
            }));
        }
    }
}
