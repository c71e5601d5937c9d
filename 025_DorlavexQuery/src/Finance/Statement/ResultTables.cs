/*
 * Adds derived columns, in place, to the result tables of a financial statement, one table per
 * level, and rescales their measure cells. Percentage-of-revenue, variance and custom columns are
 * built per table by helper classes. Contribution columns are built from all the tables at once.
 * Only the table whose level equals MaxLevel gets its new columns registered in the shared
 * formatting list. Custom sum and variance columns first get empty double placeholder columns at
 * computed ordinals, named by GetPlaceholderNameForColumn, before the sum and variance helpers run
 * on that table. ApplyTransformation rewrites measure cells in rows whose statement-dimension code
 * matches any given key.
 */
using Dorlavex.FS.Models;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Statement.Transformation;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.FinancialStatement;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FinanceQueryUtilities = Dorlavex.Query.Finance.Utilities.QueryXmlUtils;
using LevelQueryUtilities = Dorlavex.Query.Finance.QueryProcessing.Utilities;

namespace Dorlavex.Query.Finance.Statement
{
    internal class ResultTables
    {
        /// <summary>
        /// Closes every placeholder name, so a sum column headed "S" becomes
        /// "__SUM_PLACEHOLDER_S__".
        /// </summary>
        public const string PLACEHOLDER_SUFFIX = "__";

        private const string SUM_PLACEHOLDER = "__SUM_PLACEHOLDER_";
        public const string VARIANCE_PLACEHOLDER = "__VARIANCE_PLACEHOLDER_";
        public const string VARIANCE_PERCENTAGE_TYPE = "_PERCENTAGE";
        public const string VARIANCE_VALUE_TYPE = "_VALUE";

        private static bool IsTotal(FinancialColumn column)
        {
            return column.Type == FinancialColumnType.TOTAL;
        }

        public ResultTables(QueryXml queryXmlXml,
                            IDictionary<int, DataTable> levelDataTables,
                            IEnumerable<Column> baseMeasureColumns,
                            StatementWithDetails statement,
                            List<string> overallFormatting,
                            IQueryFlags queryFlags
            )
        {
            QueryXml = queryXmlXml ?? throw new ArgumentNullException(nameof(queryXmlXml));
            BaseMeasureColumns = baseMeasureColumns ?? throw new ArgumentNullException(nameof(baseMeasureColumns));
            Statement = statement ?? throw new ArgumentNullException(nameof(statement));
            OverallFormatting = overallFormatting ?? throw new ArgumentNullException(nameof(overallFormatting));
            LevelDataTables = levelDataTables ?? throw new ArgumentNullException(nameof(levelDataTables));
            // This is the number of levels, not the largest key; it equals the highest level only
            // when the keys run 1..n.
            MaxLevel = LevelDataTables.Keys.Count;

            QueryFlags = queryFlags;
        }

        private IDictionary<int, DataTable> LevelDataTables { get; }
        private QueryXml QueryXml { get; }
        private IEnumerable<Column> BaseMeasureColumns { get; }
        private StatementWithDetails Statement { get; }
        private int MaxLevel { get; }
        private List<string> OverallFormatting { get; }
        private IQueryFlags QueryFlags { get; }

        #region Percentage Revenue Columns

        internal void AddPercentageRevenueColumns()
        {
            // Single throws unless exactly one detail is marked as revenue, and unless the level-1
            // table has exactly one row whose Code equals that detail's name.
            var revenueDetail = Statement.Details.Single(d => d.IsRevenue);
            var revenueDataRow = LevelDataTables[1].AsEnumerable().Single(r => r["Code"].ToString() == revenueDetail.Name);

            // The same level-1 revenue row is the base for every level's percentages.
            foreach (var (level, table) in LevelDataTables)
            {
                var percentageRevenueColumns = new PercentageRevenueColumns(table, BaseMeasureColumns, revenueDataRow, OverallFormatting, level == MaxLevel);
                percentageRevenueColumns.ApplyInPlace();
            }
        }

        #endregion Percentage Revenue Columns

        #region Percentage Total Revenue Columns

        internal void AddPercentageContributionColumns()
        {
            // Takes the whole level dictionary rather than one table, so contributions can be
            // worked out across levels in one pass.
            var totalRevenueColumns = new PercentageContributionColumns(LevelDataTables,
                                                                        BaseMeasureColumns,
                                                                        OverallFormatting,
                                                                        MaxLevel);
            totalRevenueColumns.ApplyInPlace();
        }

        #endregion Percentage Total Revenue Columns

        #region Variance Columns

        internal void AddVarianceAndPercentageColumns()
        {
            foreach (var (level, table) in LevelDataTables)
            {
                // The last flag tells the helper whether to update OverallFormatting, which
                // happens only for the MaxLevel table.
                var varianceColumns = new VarianceAndPercentageColumns(table, BaseMeasureColumns, OverallFormatting, level == MaxLevel, QueryXml.View.VarianceWithColumns, Statement, QueryFlags);
                varianceColumns.ApplyInPlace();
            }
        }

        #endregion Variance Columns

        #region Sum and Variance Columns

        internal void AddCustomColumns()
        {
            // Without any sum or variance column, no placeholders are added and no table changes.
            if (!QueryXml.View.FinancialStatement.Columns.Any(CustomVarianceColumns.IsVariance) &&
                !QueryXml.View.FinancialStatement.Columns.Any(CustomSumColumns.IsSum))
            {
                return;
            }

            foreach (var (level, table) in LevelDataTables)
            {
                // Placeholders must exist before the sum and variance helpers run on this table.
                AddPlaceholderColumns(QueryXml.View.FinancialStatement.Columns,
                                      table,
                                      level == MaxLevel,
                                      OverallFormatting,
                                      QueryXml.Matrix);

                if (QueryXml.View.FinancialStatement.Columns.Any(CustomSumColumns.IsSum))
                {
                    var sumColumns = new CustomSumColumns(table,
                                                          level,
                                                          QueryXml,
                                                          Statement,
                                                          OverallFormatting,
                                                          level == MaxLevel);
                    sumColumns.ApplyInPlace();
                }

                if (QueryXml.View.FinancialStatement.Columns.Any(CustomVarianceColumns.IsVariance))
                {
                    var varianceColumns = new CustomVarianceColumns(table,
                                                                    QueryXml,
                                                                    OverallFormatting,
                                                                    QueryFlags,
                                                                    Statement,
                                                                    level == MaxLevel);
                    varianceColumns.ApplyInPlace();
                }
            }
        }

        /// <summary>
        /// Builds an optional "group|" prefix followed by a marker per custom kind. For example,
        /// group "A" with a variance column headed "D" and isPercentage true gives
        /// "A|__VARIANCE_PLACEHOLDER_D_PERCENTAGE__". A column that is neither sum nor variance
        /// yields only the prefix, or "".
        /// </summary>
        public static string GetPlaceholderNameForColumn(FinancialColumn column, bool isPercentage = false, string groupName = null)
        {
            var name = string.IsNullOrEmpty(groupName) ? "" : $"{groupName}|";

            if (CustomSumColumns.IsSum(column))
            {
                name += $"{SUM_PLACEHOLDER}{column.Heading}{PLACEHOLDER_SUFFIX}";
            }

            if (CustomVarianceColumns.IsVariance(column))
            {
                var variancePercentageOrValue = isPercentage ? VARIANCE_PERCENTAGE_TYPE : VARIANCE_VALUE_TYPE;
                name += $"{VARIANCE_PLACEHOLDER}{column.Heading}{variancePercentageOrValue}{PLACEHOLDER_SUFFIX}";
            }

            return name;
        }

        #endregion Sum and Variance Columns

        #region PlaceholderColumns

        /// <summary>
        /// Appends an empty double column and moves it to the ordinal offset, which shifts later
        /// columns right. When formatting is on, it inserts "" at the same index so that formatList
        /// stays aligned with column ordinals.
        /// </summary>
        private static void CreateAndAddPlaceholderCustomColumn(DataTable dataTable, FinancialColumn customColumn, int offset, bool addFormatting, IList<string> formatList, bool isPercentage = false, string groupName = null)
        {
            var placeholderColumn = new DataColumn
            {
                ColumnName = GetPlaceholderNameForColumn(customColumn, isPercentage, groupName),
                DataType = typeof(double)
            };
            dataTable.Columns.Add(placeholderColumn);
            placeholderColumn.SetOrdinal(offset);
            if (addFormatting)
            {
                formatList.Insert(offset, "");
            }
        }

        /// <summary>
        /// Walks the statement columns in order, advancing a local offset. A total column only
        /// skips one ordinal. A sum or single-type variance adds one placeholder. A
        /// value-and-percentage variance adds the value placeholder, then the percentage
        /// placeholder after it. For example, with [Total, Sum, Variance(both)] and offset 3: the
        /// total moves offset to 4, the sum goes at 4, the value at 5 and the percentage at 6. The
        /// caller's offset is unchanged because the int is passed by value.
        /// </summary>
        private static void CreateAndAddPlaceholderCustomColumns(int offset, List<FinancialColumn> financialStatementColumns, DataTable dataTable, bool addFormatting, IList<string> formatList, string groupName = null)
        {
            foreach (var customColumn in financialStatementColumns)
            {
                if (IsTotal(customColumn))
                {
                    offset++;
                }

                if (CustomSumColumns.IsSum(customColumn))
                {
                    CreateAndAddPlaceholderCustomColumn(dataTable, customColumn, offset, addFormatting, formatList, groupName: groupName);
                    offset++;
                }

                if (CustomVarianceColumns.IsVariance(customColumn))
                {
                    if (CustomVarianceColumns.IsValueOnly(customColumn) || CustomVarianceColumns.IsPercentageOnly(customColumn))
                    {
                        CreateAndAddPlaceholderCustomColumn(dataTable, customColumn, offset, addFormatting, formatList, CustomVarianceColumns.IsPercentageOnly(customColumn), groupName: groupName);
                        offset++;
                    }
                    if (CustomVarianceColumns.IsValueAndPercentage(customColumn))
                    {
                        CreateAndAddPlaceholderCustomColumn(dataTable, customColumn, offset, addFormatting, formatList, groupName: groupName);
                        CreateAndAddPlaceholderCustomColumn(dataTable, customColumn, offset + 1, addFormatting, formatList, true, groupName: groupName);
                        offset += 2;
                    }
                }
            }
        }

        private static void AddPlaceholderColumns(List<FinancialColumn> financialStatementColumns, DataTable dataTable, bool addFormatting, IList<string> formatList, QueryXml.MatrixXml matrix)
        {
            // Grouped (matrix) columns are named "group|...", so this counts the ungrouped
            // columns, and the first placeholder goes at that ordinal.
            var offset = dataTable.Columns.Cast<DataColumn>().Count(col => !col.ColumnName.Contains('|'));

            if (matrix != null)
            {
                // Groups are read before any placeholders are inserted. The new "group|"
                // placeholder names therefore do not add groups to this loop.
                var columnGroups = GetColumnGroups(dataTable.Columns);
                foreach (var group in columnGroups)
                {
                    CreateAndAddPlaceholderCustomColumns(offset, financialStatementColumns, dataTable, addFormatting, formatList, group);
                    // Moves past the block just inserted for this group, so the next group's
                    // placeholders start after it.
                    offset += GetCustomColumnCount(financialStatementColumns);
                }
            }
            else
            {
                CreateAndAddPlaceholderCustomColumns(offset, financialStatementColumns, dataTable, addFormatting, formatList);
            }
        }

        /// <summary>
        /// Counts every listed column once, whether or not it produced a placeholder. It then adds
        /// one more for each value-and-percentage variance. For example, three columns with one
        /// such variance give 4.
        /// </summary>
        private static int GetCustomColumnCount(IReadOnlyCollection<FinancialColumn> financialStatementColumns)
        {
            var count = financialStatementColumns.Count;
            var columnsWithValueAndPercentage = financialStatementColumns.Where(CustomVarianceColumns.IsValueAndPercentage).ToList();
            if (columnsWithValueAndPercentage.Any())
            {
                count += columnsWithValueAndPercentage.Count;
            }

            return count;
        }

        /// <summary>
        /// Returns each distinct text before the first '|' in the order first seen, for example
        /// ["A","B"] from "A|x", "B|x", "A|y".
        /// </summary>
        public static string[] GetColumnGroups(DataColumnCollection columns)
        {
            return columns.Cast<DataColumn>()
                .Where(c => c.ColumnName.Contains('|'))
                .Select(c => c.ColumnName.Split('|')[0])
                .Distinct()
                .ToArray();
        }

        #endregion PlaceholderColumns

        #region Transformation

        /// <summary>
        /// A lookup for ApplyTransformation. Precise needs exact equality with the row's code.
        /// Fuzzy needs a lower-cased substring match.
        /// </summary>
        internal struct Key
        {
            internal enum MatchPrecision
            {
                Precise,
                Fuzzy
            }

            public MatchPrecision MatchStyle { get; set; }

            public string TopLevelCode { get; set; }
        }

        /// <summary> Apply a transformation to any measures matching the top level of the statement. </summary>
        public void ApplyTransformation(IEnumerable<Key> keys, INumericValueTransformer transformer)
        {
            // The statement's top-level dimension is found by name among the query's dimensions to
            // pick the column to match on.
            var topLevelName = Statement.TopLevelDimension;
            var queryDimensions = FinanceQueryUtilities.GetDimensions(QueryXml);

            foreach (var (level, table) in LevelDataTables)
            {
                // A level's table only has the first `level` dimensions. With dimensions [Account,
                // Region] and Region as the top level, level 1 is skipped, and level 2 uses index
                // 1.
                var numberOfDimensions = queryDimensions.Take(level).ToList();
                var levelIndex = numberOfDimensions.IndexOf(topLevelName);
                if (levelIndex == -1)
                {
                    continue;
                }

                var statementDimensionColumn = LevelQueryUtilities.GetLevelColumnNames(level)[levelIndex];

                var matchingRows = table.AsEnumerable().Where(row => DoesRowMatchKeys(row, statementDimensionColumn, keys));

                foreach (var row in matchingRows)
                {
                    foreach (var column in BaseMeasureColumns)
                    {
                        // Measures missing from this level's table are skipped.
                        if (table.Columns.Contains(column.ColumnName))
                        {
                            var cellValue = row[column.ColumnName];
                            var value = cellValue is IConvertible && !(cellValue is DBNull) ? Convert.ToDouble(cellValue) : (cellValue as double?).GetValueOrDefault();
                            row[column.ColumnName] = transformer.GetOutput(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if a particular value exists in the statement dimension column
        /// </summary>
        private bool DoesRowMatchKeys(DataRow row, string lookupColumn, IEnumerable<Key> keys)
        {
            // Non-string cells, including DBNull, never match.
            if (!(row[lookupColumn] is string testCode))
            {
                return false;
            }

            // Returns on the first matching key, so an empty key list matches nothing.
            foreach (var key in keys)
            {
                if (key.MatchStyle == Key.MatchPrecision.Precise &&
                    testCode == key.TopLevelCode)
                {
                    return true;
                }

                // Both sides are lower-cased, and an empty TopLevelCode matches every string code.
                if (key.MatchStyle == Key.MatchPrecision.Fuzzy &&
                    testCode.ToLower().Contains(key.TopLevelCode.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion Transformation
    }
}
