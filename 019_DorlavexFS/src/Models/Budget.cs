/*
 * Budget mapping models: a mapping with its profit-and-loss, balance sheet and statistical
 * streams, the statistical stream rows that belong to a mapping, and a custom sort order for a
 * statement dimension.
 */
using Dorlavex.FS.Validation;
using System.Collections.Generic;

namespace Dorlavex.FS.Models
{
    public class BudgetMapping : IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ProfitAndLossStream { get; set; }
        public string BalanceSheetStream { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new mapping has no null streams to guard against.
        /// </summary>
        public IEnumerable<BudgetMappingStatisticalStream> StatisticalStreams { get; set; } = new List<BudgetMappingStatisticalStream>();

        /// <summary>
        /// ID and name joined by a colon, for example "7:Rent".
        /// </summary>
        public string GetIdentifier()
        {
            return $"{ID}:{Name}";
        }
    }

    public class BudgetMappingStatisticalStream
    {
        public int ID { get; set; }
        public int BudgetMappingID { get; set; }
        public string StatisticalStream { get; set; }
        public string StatisticalVarianceStream { get; set; }
    }

    public class CustomSortOrder
    {
        public int ID { get; set; }
        public int StatementID { get; set; }
        public string DimensionName { get; set; }
        public string SortOrder { get; set; }
    }
}
