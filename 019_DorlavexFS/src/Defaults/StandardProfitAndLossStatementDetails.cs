/*
 * Builds the default profit and loss rows: five groups and three calculations chained by
 * Identifier. Gross Profit is "[a]-[b]", Operating Profit "[c]-[d]" and Net Profit "[e]+[f]-[g]",
 * so Net Profit depends on a through g through that chain, and each reference points to an earlier
 * Sequence.
 */
using Dorlavex.FS.Entities;
using System.Collections.Generic;

namespace Dorlavex.FS.Defaults
{
    /// <summary>
    /// Revenue is the only row with IsRevenue true; Revenue and Other Revenue both have
    /// IsSignFlipped true.
    /// </summary>
    internal static class StandardProfitAndLossStatementDetails
    {
        /// <summary>
        /// Each call creates new entity objects, so rows are never shared between statements.
        /// </summary>
        public static ICollection<EFStatementDetail> Generate()
        {
            // Tokenising "[e]+[f]-[g]" gives three bracketed keyword runs joined by Operator
            // tokens.
            return new List<EFStatementDetail>
            {
                new EFStatementDetail { Name = "Revenue", Type = "Group", Identifier = "a", Sequence = 1, IsRevenue = true, Format = null, IsSignFlipped = true, LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Cost of Sales", Type = "Group", Identifier = "b", Sequence = 2, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Gross Profit", Type = "Calculation", Identifier = "c", Expression = "[a]-[b]", Sequence = 3, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 1 },

                new EFStatementDetail { Name = "Operating Expenses", Type = "Group", Identifier = "d", Sequence = 4,  IsRevenue = false, Format = null, IsSignFlipped = false,  LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Operating Profit", Type = "Calculation", Identifier = "e", Expression = "[c]-[d]", Sequence = 5, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Other Revenue", Type = "Group", Identifier = "f", Sequence = 6, IsRevenue = false, Format = null, IsSignFlipped = true,  LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Other Expense", Type = "Group", Identifier = "g", Sequence = 7, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 1 },
                new EFStatementDetail { Name = "Net Profit", Type = "Calculation", Identifier = "h", Expression = "[e]+[f]-[g]", Sequence = 8, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 1 }
            };
        }
    }
}
