/*
 * Reports metrics about a database design as counts, booleans and strings, plus one method that
 * returns item mappings as DataItems.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Loggers.DatabaseETLFeatures
{
    public interface IDesignMetricsGenerator
    {
        int GetTotalStreamsCount();
        int GetDaysToSummarise();
        int GetIfThenTransformedColumnCount();
        bool GetHasTransformedColumnExpressionWithSelectKeyword();
        bool GetHasTransformedColumnExpressionWithFromKeyword();
        int GetDimensionCount();
        int GetMeasureCount();
        int GetTransactionPropertyCount();
        int GetDimensionPropertyCount();
        int GetExpressionTransformedColumnCount();
        /// <summary>
        /// Several getters return one string rather than a list, so the implementation decides how
        /// multiple values are combined.
        /// </summary>
        string GetDimensionPropertyTypes();
        string GetTransactionPropertyTypes();
        string GetIncludeAsPropertyValues();
        string GetCodeTypes();
        bool GetHasStreamItemWithoutMomentMapping();
        string GetIndexingType();
        int GetParentDimensionCount();
        int GetScalarCount();
        int GetPeriodTypeCount();
        string GetRollingHistoryType();
        /// <summary>
        /// This is the only member that returns a sequence; every other member returns an int, bool
        /// or string.
        /// </summary>
        IEnumerable<DataItems> GetAllItemMappings();
        bool GetHasAsBudgetItems();
        string GetItemFilterConditions();
    }
}
