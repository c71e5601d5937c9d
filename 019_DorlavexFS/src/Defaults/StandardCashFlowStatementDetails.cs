/*
 * Builds the default cash flow rows: three activity groups, a total and two balance rows. Total
 * net cash "[a]+[b]+[c]" sums Operating, Investing and Financing.
 */
using System.Collections.Generic;
using Dorlavex.FS.Entities;

namespace Dorlavex.FS.Defaults
{
    /// <summary>
    /// No row here has IsSignFlipped or IsRevenue set.
    /// </summary>
    internal static class StandardCashFlowStatementDetails
    {
        /// <summary>
        /// Each call creates new entity objects.
        /// </summary>
        public static ICollection<EFStatementDetail> Generate()
        {
            // The Balance rows use bare CashAtStart and CashAtEnd, the only names ExpressionParser
            // accepts outside square brackets.
            return new List<EFStatementDetail>
            {
                new EFStatementDetail { Name = "Operating", Type = "Group", Identifier = "a", Sequence = 1, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 },
                new EFStatementDetail { Name = "Investing", Type = "Group", Identifier = "b", Sequence = 2, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 },
                new EFStatementDetail { Name = "Financing", Type = "Group", Identifier = "c", Sequence = 3, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 },
                new EFStatementDetail { Name = "Total net cash from activities", Type = "Calculation", Identifier = "d", Expression = "[a]+[b]+[c]", Sequence = 4, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 },
                new EFStatementDetail { Name = "Cash at start of period", Type = "Balance", Identifier = "e", Expression = "CashAtStart", Sequence = 5, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 },
                new EFStatementDetail { Name = "Cash at end of period", Type = "Balance", Identifier = "f", Expression = "CashAtEnd", Sequence = 6, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 3 }
            };
        }
    }
}
