/*
 * Builds the default balance sheet rows: five groups and three calculations, ordered by Sequence 1
 * to 8. Calculation Expressions reference other rows by Identifier in brackets, so "[a]+[b]" adds
 * Current Assets and Non-Current Assets into Total Assets. Total Liabilities and Equity (h) uses f
 * and g, which use d, e and g's group, so every reference points to an earlier row and none loop
 * back.
 */
using Dorlavex.FS.Entities;
using System.Collections.Generic;

namespace Dorlavex.FS.Defaults
{
    /// <summary>
    /// The three liability and equity groups have IsSignFlipped true, while the totals built from
    /// them do not.
    /// </summary>
    internal static class StandardBalanceSheetStatementDetails
    {
        /// <summary>
        /// Each call creates new entity objects, so a statement receiving them does not share rows
        /// with another statement.
        /// </summary>
        public static ICollection<EFStatementDetail> Generate()
        {
            // Group rows have no Expression; only Calculation rows carry one.
            return new List<EFStatementDetail>
            {
                new EFStatementDetail { Name = "Current Assets", Type = "Group", Identifier = "a", Sequence = 1, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 2 },
                new EFStatementDetail { Name = "Non-Current Assets", Type = "Group", Identifier = "b", Sequence = 2, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 2 },
                new EFStatementDetail { Name = "Total Assets", Type = "Calculation", Identifier = "c", Expression = "[a]+[b]", Sequence = 3, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 2 },

                new EFStatementDetail { Name = "Current Liabilities", Type = "Group", Identifier = "d", Sequence = 4,  IsRevenue = false, Format = null, IsSignFlipped = true,  LowerIsBetter = false, IsHidden = false, StatementID = 2 },
                new EFStatementDetail { Name = "Non-Current Liabilities", Type = "Group", Identifier = "e", Sequence = 5, IsRevenue = false, Format = null, IsSignFlipped = true,  LowerIsBetter = false, IsHidden = false, StatementID = 2 },
                new EFStatementDetail { Name = "Total Liabilities", Type = "Calculation", Identifier = "f", Expression = "[d]+[e]", Sequence = 6, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 2 },

                new EFStatementDetail { Name = "Equity", Type = "Group", Identifier = "g", Sequence = 7, IsRevenue = false, Format = null, IsSignFlipped = true, LowerIsBetter = false, IsHidden = false, StatementID = 2 },
                new EFStatementDetail { Name = "Total Liabilities and Equity", Type = "Calculation", Identifier = "h", Expression = "[f]+[g]", Sequence = 8, IsRevenue = false, Format = null, IsSignFlipped = false, LowerIsBetter = false, IsHidden = false, StatementID = 2 }
            };
        }
    }
}
