/*
 * Strips from a table result the columns that the financial statement marks as hidden. Each one is
 * removed from the column list and from every row's values and formatted values, including nested
 * child rows. Each hidden definition is first mapped to the headers it produces: variance columns
 * become a "Δ heading" value header, a "heading ~~Variance %~~" percentage header, or both, while
 * other columns use their heading. Result columns are matched by the part of their ID after the
 * first '|'. For profit and loss queries, removing a calculation-type column also removes its
 * derived % Cont. and % Rev. columns when the view includes them.
 */
using static Dorlavex.Models.TableResult;
using Dorlavex.Query.Finance.CustomColumns;
using static Dorlavex.QueryModels.FinancialStatement;
using Shared.CQS;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    internal class RemoveHiddenCustomColumns : ICommandHandler<RemoveHiddenCustomColumnsCommand>
    {
        public void Handle(RemoveHiddenCustomColumnsCommand command)
        {
            // Query.View.FinancialStatement is dereferenced without a check, so it must be
            // non-null here.
            var hiddenColumns = GetHiddenColumns(command.Query.View.FinancialStatement.Columns);
            // Maps each matching result column ID to the type of the financial column it came
            // from.
            var columnIdentifiersAndTypes = GetHiddenTableResultColumnIdentifiers(command.Result.Columns, hiddenColumns);

            foreach (var columnIdentifierAndType in columnIdentifiersAndTypes)
            {
                RemoveColumn(command.Result.Columns, columnIdentifierAndType.Key);
                RemoveColumnFromRows(command.Result.Rows, columnIdentifierAndType.Key);

                // A type of 'variance-percentage' means the original Profit and Loss column did not
                // include a 'value' so we should not remove the Percentage Contribution/Revenue columns when
                // removing the variance-percentage column.
                if (command.Query.IsProfitAndLoss() && columnIdentifierAndType.Value == FinancialColumnType.CALCULATION)
                {
                    // The derived header is built from the full result column ID, so only the %
                    // Cont. column belonging to this specific column is removed.
                    if (command.Query.View.IncludePercentageContribution)
                    {
                        var headerData = new GetDerivedFsColumnsHeader().Handle(new GetDerivedFsColumnsHeaderQuery
                        {
                            BaseHeader = columnIdentifierAndType.Key,
                            TitleOrSymbol = "% Cont."
                        });

                        RemoveColumn(command.Result.Columns, headerData.ColumnName);
                        RemoveColumnFromRows(command.Result.Rows, headerData.ColumnName);
                    }
                    if (command.Query.View.IncludePercentageRevenue)
                    {
                        var headerData = new GetDerivedFsColumnsHeader().Handle(new GetDerivedFsColumnsHeaderQuery
                        {
                            BaseHeader = columnIdentifierAndType.Key,
                            TitleOrSymbol = "% Rev."
                        });

                        RemoveColumn(command.Result.Columns, headerData.ColumnName);
                        RemoveColumnFromRows(command.Result.Rows, headerData.ColumnName);
                    }
                }
            }
        }

        private static IEnumerable<FinancialColumn> GetHiddenColumns(IEnumerable<FinancialColumn> columns)
        {
            // Hidden variance columns pass the Where filter and are still returned; selecting them
            // also resets their Hide flag on the query model to false. The sequence is lazy, so
            // this reset happens only when it is enumerated, in
            // GetTableResultColumnTitlesAndTypes.
            return columns.Where(column => column.Hide).Select(column =>
            {
                if (CustomVarianceColumns.IsVariance(column))
                {
                    column.Hide = false;
                }
                return column;
            });
        }

        /// <summary>
        /// Builds the value-variance header; for example, heading Sales gives "Δ Sales".
        /// </summary>
        private string GetVarianceValueTableResultHeader(string financialHeading)
        {
            return "Δ " + financialHeading;
        }

        /// <summary>
        /// For example, heading Sales gives "Sales ~~Variance %~~".
        /// </summary>
        private string GetVariancePercentageTableResultHeader(string financialHeading)
        {
            return financialHeading + " ~~Variance %~~";
        }

        /// <summary>
        /// Drops everything up to and including the first '|' and rejoins the rest with '|'. For
        /// example, "x|Δ Sales" gives "Δ Sales", and an ID with no '|' gives an empty string.
        /// </summary>
        private static string GetRawTitleFromDataColumnName(string columnName)
        {
            return columnName.Split('|').Skip(1).Join("|");
        }

        private Dictionary<string, FinancialColumnType> GetHiddenTableResultColumnIdentifiers(IEnumerable<Column> columns,
                                                                                                    IEnumerable<FinancialColumn>
                                                                                                        financialColumns)
        {
            Dictionary<string, FinancialColumnType> columnIdentifiers = new Dictionary<string, FinancialColumnType>();
            Dictionary<string, FinancialColumnType> tableResultColumnTitlesAndTypes =
                GetTableResultColumnTitlesAndTypes(financialColumns);

            // A column qualifies only when its raw title equals a key exactly. Its type is then
            // found through the key that is a substring of the full ID. Single throws unless
            // exactly one key is such a substring; for example, keys Sales and Δ Sales both occur
            // inside an ID ending in Δ Sales. Add throws on a repeated ID.
            columns.Where(column => tableResultColumnTitlesAndTypes.ContainsKey(GetRawTitleFromDataColumnName(column.ID)))
                    .Select(column => column.ID)
                    .ToList()
                    .ForEach(column => { columnIdentifiers.Add(column, tableResultColumnTitlesAndTypes[tableResultColumnTitlesAndTypes.Keys.Single(column.Contains)]); });

            return columnIdentifiers;
        }

        /// <summary>
        /// Keys are expected header texts and values are the columns' types. Add throws if two
        /// hidden columns produce the same header.
        /// </summary>
        private Dictionary<string, FinancialColumnType> GetTableResultColumnTitlesAndTypes(
            IEnumerable<FinancialColumn> financialColumns)
        {
            Dictionary<string, FinancialColumnType> hiddenColumnIdentifiers = new Dictionary<string, FinancialColumnType>();

            financialColumns.ForEach(financialColumn =>
            {
                // The value-only, percentage-only and value-and-percentage checks are tried in
                // that order. Only the value-and-percentage case yields two headers for one
                // column.
                if (CustomVarianceColumns.IsValueOnly(financialColumn))
                {
                    hiddenColumnIdentifiers.Add(GetVarianceValueTableResultHeader(financialColumn.Heading), financialColumn.Type);
                }
                else if (CustomVarianceColumns.IsPercentageOnly(financialColumn))
                {
                    hiddenColumnIdentifiers.Add(GetVariancePercentageTableResultHeader(financialColumn.Heading), financialColumn.Type);
                }
                else if (CustomVarianceColumns.IsValueAndPercentage(financialColumn))
                {
                    hiddenColumnIdentifiers.Add(GetVarianceValueTableResultHeader(financialColumn.Heading), financialColumn.Type);
                    hiddenColumnIdentifiers.Add(GetVariancePercentageTableResultHeader(financialColumn.Heading), financialColumn.Type);
                }
                else
                {
                    hiddenColumnIdentifiers.Add(financialColumn.Heading, financialColumn.Type);
                }
            });

            return hiddenColumnIdentifiers;
        }

        private void RemoveColumn(List<Column> columns, string columnIdentifier)
        {
            var hiddenColumnIndex = columns.FindIndex(column => column.ID == columnIdentifier);
            // FindIndex returns -1 when no column has the ID, and RemoveAt(-1) then throws
            // ArgumentOutOfRangeException, so the ID must exist. Only the first matching column is
            // removed.
            columns.RemoveAt(hiddenColumnIndex);
        }

        private void RemoveColumnFromRows(List<Dorlavex.Models.TableResult.Row> rows, string columnIdentifier)
        {
            rows.ForEach(row =>
            {
                row.Values.Remove(columnIdentifier);
                row.FormattedValues.Remove(columnIdentifier);
                // Recurses into each row's child rows so that nested levels lose the column as
                // well.
                RemoveColumnFromRows(row.Rows, columnIdentifier);
            });
        }
    }
}
