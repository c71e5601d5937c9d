/*
 * Negates measure values in legacy cash-flow tables for each row whose lookup code appears in the
 * fixed reverse-sign list. Each level's table is searched by its own lookup column, and tables
 * lacking that column are skipped.
 */
using System.Data;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.QueryModels;
using Dorlavex.Query.Finance.Statement.SignAdjustment;
using Dorlavex.Query.Finance.Utilities;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.Query.Finance.Statement.SignAdjustment
{
    internal class AdjustSignsForLegacyCashFlowStatement : ICommandHandler<AdjustSignsForLegacyStatementCommand>
    {
        public void Handle(AdjustSignsForLegacyStatementCommand command)
        {
            foreach (var (level, dataTable) in command.LevelDataTables)
            {
                // Level 1 rows are keyed by the Code column, and deeper levels by the column named
                // "1".
                var lookupColumn = level == 1 ? "Code" : "1";

                AdjustCashFlowSigns(dataTable, command.OriginalQuery, lookupColumn);
            }
        }

        private static void AdjustCashFlowSigns(DataTable table, QueryXml query, string lookupColumn)
        {
            if (!table.Columns.Contains(lookupColumn))
            {
                return;
            }
            foreach (var rowLookup in FinancialStatements.CashFlowRowsReverseSign)
            {
                // Matches on the cell's string form, so codes are compared as text.
                foreach (var row in table.AsEnumerable().Where(r => r[lookupColumn].ToString() == rowLookup))
                {
                    foreach (DataColumn col in table.Columns)
                    {
                        // Only target the measure columns
                        if (FinanceUtilities.ColumnsToIgnoreForCalculations(query).Contains(col.ColumnName))
                        {
                            continue;
                        }

                        // DBNull cells stay empty. Any other measure value must be a boxed double
                        // or the cast throws; for example, 250.0 becomes -250.0.
                        if (row[col.ColumnName] != System.DBNull.Value)
                        {
                            row[col.ColumnName] = (double)row[col.ColumnName] * -1;
                        }
                    }
                }
            }
        }
    }
}
