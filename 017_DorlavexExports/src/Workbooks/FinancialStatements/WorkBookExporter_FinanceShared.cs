/*
 * Exports financial statement query results to a spreadsheet, writing live formulas wherever a
 * cell can be derived from other rows. The constructor builds column metadata and a row-key
 * indexer up front, because every formula refers to other rows by sheet row index before those
 * rows are written. AddValues then sends each row to spacer, heading, calculation, parent or
 * plain-value handling; calculation rows get expression formulas, parent rows get SUM formulas,
 * and delta columns get difference or percentage formulas. After all rows exist, delta variance
 * columns get green and red conditional formats.
 */
using Newtonsoft.Json;
using Dorlavex.Exports.Colours;
using Dorlavex.Exports.Workbooks.Formulas;
using Dorlavex.Exports.Workbooks.Handlers;
using Dorlavex.FS.Calculation;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.FS.Models;
using Dorlavex.Models.ProcessedQueryResult;
using static Dorlavex.Models.TableResult;
using Dorlavex.MultiLingual.LanguageResources;
using static Dorlavex.Query.Finance.QueryProcessing.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Syncfusion.XlsIO;

namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    // This class is shared with Finance module, so don't use any classes that are specific to the Reporting module

    public class WorkBookExporter_FinanceShared : WorkbookExporter
    {
        /// <summary>
        /// StatementDetails is assigned before the indexer is built because GetRows and IsMainRow
        /// read it. The indexer must see the same row list, with its inserted headings and spacers,
        /// that AddGridRows later writes, or formula addresses would point at the wrong rows.
        /// </summary>
        public WorkBookExporter_FinanceShared(WorkbookExportRequest exportRequest, StatementExportOptions statementExportOptions, IEnumerable<Dorlavex.FS.Models.StatementDetail> statementDetails) : base(exportRequest, statementExportOptions)
        {
            StatementDetails = statementDetails;
            StatementExportOptions = statementExportOptions;
            Metadata = new FinanceMetadata(VisibleColumnsExcludingMerged, QueryXml);
            var headingRowCount = HeadingRowCount + 1; // One less for 'Total For' option on collapsible rows, but needs to include starting 'Name' column header on top row.
            var statementDetailsList = StatementDetails.ToList();
            // Trial balances are indexed from the raw table rows, with no heading, spacer or
            // additional-measure rows inserted.
            var tableRows = QueryXml.IsTrialBalance() ? TableResult.Rows : GetRows();
            RowKeyIndexer = new WorkBookRowKeyIndexer(headingRowCount, statementDetailsList, tableRows, GroupTotalPosition);
        }
        /// <summary>
        /// Maps a row key path to its 1-based sheet row. A result of 0 is treated elsewhere as no
        /// usable row: AddValues skips it and calculation formulas use a literal 0 in its place.
        /// </summary>
        protected WorkBookRowKeyIndexer RowKeyIndexer { get; private set; }
        internal FinanceMetadata Metadata { get; set; }
        protected IEnumerable<Dorlavex.FS.Models.StatementDetail> StatementDetails { get; }

        private StatementExportOptions StatementExportOptions { get; }

        protected override void AddRows()
        {
            base.AddRows();
            // Runs after base.AddRows because it formats row ranges that must already hold their
            // values and formulas.
            ApplyDeltaVarianceFormatting();
        }

        protected override void AddGridRows()
        {
            foreach (var mainRow in GetRows())
            {
                var checker = new ExportRowChecker(CancellationToken);
                checker.ShouldCheckForTimeout(mainRow);
                // Each top-level row starts as a one-element key path.
                AddRow(new[] { mainRow }, CollapseOptionsForTopLevelRow(mainRow));
            }
        }

        /// <summary>
        /// Main rows are those matching a statement detail name, plus "Suspense". Heading and
        /// spacer rows are inserted among them in statement sequence order, and any additional
        /// measure rows follow at the end.
        /// </summary>
        private IList<IRow> GetRows()
        {
            var mainRows = TableResult.Rows.Where(IsMainRow).ToList();
            // Needs at least one main row; First throws on an empty list. The first value key of
            // the first main row becomes the column that holds heading text.
            var firstColumnName = mainRows.First().Values.Keys.ToList().First();

            // Non-presentation details are kept only if a main row matches them, so every index
            // counts a row that will really be in the list. Example: details A (heading), B, C
            // (spacer), D in sequence with main rows [B, D] give indexes A0, B1, C2, D3; inserting
            // A at 0 and C at 2 yields [A, B, C, D]. This assumes main rows already follow
            // sequence order.
            foreach (var (detail, index) in StatementDetails.Where(detail => detail.IsPresentation || mainRows.Exists(row => row.Key == detail.Name)).OrderBy(detail => detail.Sequence).Select((detail, index) => (detail, index)))
            {
                if (!detail.IsPresentation)
                    continue;

                var spacerOrHeader = detail.IsHeading ? CreateHeaderRow(firstColumnName, detail.Name) : CreateSpacerRow(detail.Name); // If visible, it can only be a heading or a spacer
                mainRows.Insert(index, spacerOrHeader);
            }

            var additionalMeasureRows = TableResult.Rows.Where(r => !IsMainRow(r)).ToList();

            // PDF exports leave out additional measures entirely, including their spacer and
            // heading.
            if (FileType == WorkbookExportFileType.PDF || !additionalMeasureRows.Any())
                return mainRows;

            mainRows.Add(CreateSpacerRow("Additional measures spacer"));
            mainRows.Add(CreateHeaderRow(firstColumnName, Dorlavex.MultiLingual.LanguageResources.Language.AdditionalValuesAndMeasures));

            return mainRows.Concat(additionalMeasureRows).ToList();
        }

        protected override void AddRow(IList<IRow> rowPath, CollapseOptions collapseOptions)
        {
            // Only the first key segment is checked, so a hidden top-level statement detail hides
            // its whole subtree.
            if (IsHiddenRow(WorkBookRowKeyIndexer.GetRowKey(rowPath)))
                return; // Don't add this row or any children
            base.AddRow(rowPath, collapseOptions);
        }

        /// <summary>
        /// The checks run in a fixed order: unindexed rows, spacers, headings, calculations,
        /// parents and then plain values. Spacer and heading rows must return before the
        /// calculation and parent checks.
        /// </summary>
        protected override void AddValues(IList<IRow> rowPath)
        {
            var row = rowPath.Last();
            var rowKey = WorkBookRowKeyIndexer.GetRowKey(rowPath);
            var rowIndex = RowKeyIndexer.GetRowIndex(rowKey);

            if (rowIndex == 0)
                return; // Some rows won't return the correct index, so will not have a formula

            // Can return null if row has never been in the Financial Statement and can only be found on the query's mapping node
            var statementDetail = StatementDetails.SingleOrDefault(sd => sd.Name == rowKey.First());

            if (row.IsSpacer)
            {
                ApplySpacerRowStyling(rowIndex);
                return;
            }

            if (row.IsHeading)
            {
                // Heading rows carry a value only in the first column, so only that cell is
                // written.
                var firstColumn = GetColumnsForRow(row).First();
                OutputValue(row, firstColumn, rowIndex);
                ApplyHeaderRowStyling(rowIndex);
                return;
            }

            if (statementDetail != null && statementDetail.IsCalculation)
            {
                ProcessCalculationRow(statementDetail, row, rowIndex, rowKey);
                return;
            }

            // Process parent rows starting from the bottom and working up to make sure all the dependencies already have a value and a formula
            if (statementDetail != null && row.ChildRows.Any())
            {
                ProcessParentRow(statementDetail, row, rowIndex, rowKey);
                return;
            }

            foreach (var column in GetColumnsForRow(row))
                AddValue(statementDetail, row, rowKey, rowIndex, column);
        }

        /// <summary>
        /// Numeric standard columns get a formula built from the detail's expression. All other
        /// columns fall back to AddValue.
        /// </summary>
        private void ProcessCalculationRow(Dorlavex.FS.Models.StatementDetail statementDetail, IRow row, int rowIndex, RowKey rowKey)
        {
            var columns = GetColumnsForRow(row);

            var format = string.IsNullOrEmpty(statementDetail.Format) ? null : statementDetail.Format; // Location scales for example store their calculation formatting against the calculation statement detail
            var referenceHidden = IsReferenceHidden(statementDetail) || FileType == WorkbookExportFileType.PDF; // calculation rows in PDFs don't get a formula, they show the total value
            var referencedRows = GetCalculationDependencies(statementDetail, rowKey);
            var additionalReferencedRows = GetAdditionalRowDependencies(statementDetail, rowKey);
            // Dependencies come both from the detail's dependency identifiers and from
            // function-call contents in its parsed expression, so both kinds of bracketed key get
            // replaced.
            var allReferencedRows = referencedRows.Concat(additionalReferencedRows).ToList();

            foreach (var column in columns)
            {
                var columnIndex = VisibleColumnsExcludingMerged.IndexOf(column) + 1;
                // A format stored on the statement detail overrides the column's own format.
                var cellFormat = format ?? column.Format;

                if (!Metadata.IsStandardColumn(columnIndex) || column.DataType != "Number")
                {
                    AddValue(statementDetail, row, rowKey, rowIndex, column);
                    continue;
                }

                if (referenceHidden)
                {
                    // When the source rows of this calculation are hidden, show the value calculated by Query rather than the formula
                    OutputValue(row, column, rowIndex);
                    ApplyStandardColumnFormatting(columnIndex, rowIndex, cellFormat);
                }
                else
                {
                    // Otherwise, build the formula from the calculation expression, substituting row keys for their column-referenced cell addresses

                    var columnInitial = GetColumnInitialFromNumber.ForColumnNumber(columnIndex);

                    // The previously built expression is of the format: "([row_key_1] + [row_key_2] + [row_key_3]) - [row_key_4]"
                    // We want to transform this into "(A1 + A2 + A3) - A4"
                    // Keys may contain spaces so we have to have this regex to transform from row_key to short cell code

                    var statement = statementDetail.Expression.Trim();
                    foreach (var dependency in allReferencedRows)
                    {
                        // Example: expression "[Revenue] - [Costs]" in column 3 (C), with Revenue
                        // at row 5 and Costs at row 9, becomes "C5 - C9". A dependency without an
                        // indexed row becomes the literal 0, so the formula still evaluates.
                        var cellAddress = dependency.rowIndex != 0 ? $"{columnInitial}{dependency.rowIndex}" : "0";
                        statement = statement.Replace($@"[{dependency.key}]", cellAddress);
                    }
                    CurrentSheet[rowIndex, columnIndex].Formula = $"={WrapFormulaInErrorCheck.ForFormula(statement)}";
                    ApplyStandardColumnFormatting(columnIndex, rowIndex, cellFormat);
                }
            }
        }

        /// <summary>
        /// Writes a SUM over the child rows' cells in each numeric standard column. The caller only
        /// sends rows with children, so Min and Max below have at least one index.
        /// </summary>
        private void ProcessParentRow(Dorlavex.FS.Models.StatementDetail statementDetail, IRow row, int rowIndex, RowKey rowKey)
        {
            var columns = GetColumnsForRow(row);
            var format = string.IsNullOrEmpty(statementDetail.Format) ? null : statementDetail.Format;  // Location scales for example store their calculation formatting against the calculation statement detail

            var childRowIndicies = row.ChildRows.Select(childRow =>
            {
                // A child's key path is the parent's path plus the child's own key, matching how
                // the indexer keys nested rows.
                var childRowKey = new RowKey(rowKey.Concat(new[] { childRow.Key }));
                return RowKeyIndexer.GetRowIndex(childRowKey);
            }).ToList();
            var firstChildRowIndex = childRowIndicies.Min();
            var lastChildRowIndex = childRowIndicies.Max();

            // A contiguous range is only correct when no child has descendants. Otherwise
            // grandchild rows sit between the children and a range would count them twice.
            var rowOnlyContainsDetailRows = DoesRowOnlyContainDetailRows(row);

            foreach (var column in columns)
            {
                var columnIndex = VisibleColumnsExcludingMerged.IndexOf(column) + 1;
                var columnInitial = GetColumnInitialFromNumber.ForColumnNumber(columnIndex);

                if (!Metadata.IsStandardColumn(columnIndex) || column.DataType != "Number")
                {
                    AddValue(statementDetail, row, rowKey, rowIndex, column);
                    continue;
                }

                // Example in column B: leaf children at rows 4, 5 and 6 give "B4:B6". Children at
                // rows 4 and 8 with grandchildren between them give "B4,B8".
                var sumFormula = rowOnlyContainsDetailRows
                    ? $"{columnInitial}{firstChildRowIndex}:{columnInitial}{lastChildRowIndex}"
                    : string.Join(",", childRowIndicies.Select(c => $"{columnInitial}{c}"));

                CurrentSheet[rowIndex, columnIndex].Formula = $"=SUM({sumFormula})";
                ApplyStandardColumnFormatting(columnIndex, rowIndex, format ?? column.Format);
            }

            // Shades the full visible width of the row, not just the numeric cells.
            ApplyParentFormatting(rowIndex);
        }

        private void AddValue(Dorlavex.FS.Models.StatementDetail statementDetail, IRow row, RowKey rowKey, int rowIndex, IColumn column)
        {
            var columnIndex = VisibleColumnsExcludingMerged.IndexOf(column) + 1;
            // Falls back to the column format when there is no statement detail or its format is
            // empty.
            var format = string.IsNullOrEmpty(statementDetail?.Format) ? column.Format : statementDetail.Format;

            ProcessCell(row, rowIndex, rowKey, column, columnIndex, format);
        }

        /// <summary>
        /// Virtual so derived exporters can change per-cell output. Delta and delta variance
        /// columns get formulas; any other column gets the query's value.
        /// </summary>
        protected virtual void ProcessCell(IRow row, int rowIndex, RowKey rowKey, IColumn column, int columnIndex, string format)
        {
            if (Metadata.IsDeltaColumn(columnIndex))
            {
                ProcessDeltaColumn(row, rowIndex, column, columnIndex, format);
            }
            else if (Metadata.IsDeltaVarianceColumn(columnIndex))
            {
                ProcessDeltaVarianceColumn(row, rowIndex, column, columnIndex);
            }
            else
            {
                OutputValue(row, column, rowIndex);
            }
        }

        protected override void ApplyExportOptions()
        {
            // Statement-specific options are applied on top of the base options, and only when
            // they were supplied.
            base.ApplyExportOptions();

            if (StatementExportOptions != null)
            {
                new ApplyExportOptions().Handle(new ApplyExportOptionsCommand
                {
                    StatementExportOptions = StatementExportOptions,
                    Workbook = Workbook
                });
            }
        }

        private void ProcessDeltaColumn(IRow row, int rowIndex, IColumn column, int columnIndex, string format)
        {
            var deltaColumn = Metadata.GetDeltaColumn(columnIndex);
            if (deltaColumn.ShowFormula)
            {
                // deltaColumn.ComparisonColumnIndex is 1 based column index which refers to the sum query worksheet
                // deltaColumn.BaseColumnIndex is 1 based column index which refers to the sum query worksheet
                var comparisonColumnInitial = GetColumnInitialFromNumber.ForColumnNumber(deltaColumn.ComparisonColumnIndex);
                var baseColumnInitial = GetColumnInitialFromNumber.ForColumnNumber(deltaColumn.BaseColumnIndex);
                // Example: comparison column 4 (D) and base column 3 (C) on row 7 give "=D7-C7".
                CurrentSheet[rowIndex, columnIndex].Formula = $"={comparisonColumnInitial}{rowIndex}-{baseColumnInitial}{rowIndex}";
                ApplyStandardColumnFormatting(columnIndex, rowIndex, format);
            }
            else
            {
                OutputValue(row, column, rowIndex);
            }
        }

        private void ProcessDeltaVarianceColumn(IRow row, int rowIndex, IColumn column, int columnIndex)
        {
            var deltaVarianceColumn = Metadata.GetDeltaVarianceColumn(columnIndex);
            if (deltaVarianceColumn.ShowFormula)
            {
                var comparisonColumnInitial = GetColumnInitialFromNumber.ForColumnNumber(deltaVarianceColumn.ComparisonColumnIndex);
                var baseColumnInitial = GetColumnInitialFromNumber.ForColumnNumber(deltaVarianceColumn.BaseColumnIndex);
                // ABS on the denominator makes the sign follow the direction of change even for
                // negative bases. Example: base -100 and comparison -50 give 50/100, which is 50%.
                var formula = $"({comparisonColumnInitial}{rowIndex}-{baseColumnInitial}{rowIndex})/ABS({baseColumnInitial}{rowIndex})";
                CurrentSheet[rowIndex, columnIndex].Formula = $"={WrapFormulaInErrorCheck.ForFormula(formula)}";
                ApplyStandardColumnFormatting(columnIndex, rowIndex, "#,##0.00%");
            }
            else
            {
                OutputValue(row, column, rowIndex);
            }
        }

        /// <summary>
        /// Heading rows are top level and carry their name as both raw and formatted value, in the
        /// first column only.
        /// </summary>
        private static IRow CreateHeaderRow(string firstColumn, string name)
        {
            return new Row
            {
                Level = 1,
                Key = name,
                IsHeading = true,
                Values = new Dictionary<string, string> { { firstColumn, name } },
                FormattedValues = new Dictionary<string, string> { { firstColumn, name } }
            };
        }

        /// <summary>
        /// Spacers have no values. Their name serves as the row key that the indexer and hidden-row
        /// checks look up.
        /// </summary>
        private static IRow CreateSpacerRow(string name)
        {
            return new Row
            {
                Level = 1,
                Key = name,
                IsSpacer = true,
            };
        }

        private void ApplyParentFormatting(int rowIndex)
        {
            CurrentSheet[rowIndex, 1, rowIndex, VisibleColumnsExcludingMerged.Count].CellStyle.Color = FinancialStatementsColours.GreyG2.ColorValue;
        }

        private void ApplyDeltaVarianceFormatting()
        {
            // Only rows whose key matches an unhidden statement detail get formatting. Unmatched
            // details are skipped.
            var unhiddenRows = StatementDetails.Where(sd => !sd.IsHidden);
            foreach (var statementDetail in unhiddenRows)
            {
                var row = TableResult.Rows.SingleOrDefault(r => r.Key == statementDetail.Name);
                if (row == null)
                {
                    continue;
                }

                var statementDetailIndex = RowKeyIndexer.GetStatementDetailIndex(statementDetail);

                var firstRow = statementDetailIndex;
                var lastRow = statementDetailIndex;

                if (row.ChildRows.Any())
                {
                    // CountAllChildRows includes the row itself, so subtracting 1 gives the number
                    // of descendants.
                    var childTreeCount = CountAllChildRows(row) - 1;

                    // The range covers the detail row and all its descendants, on the side where
                    // the group total sits. Example: a total at row 10 with 3 descendants spans
                    // rows 10–13 when totals are above, and rows 7–10 when below.
                    lastRow = statementDetailIndex + ((GroupTotalPosition == ExportOptions.GroupTotalPosition.Above) ? childTreeCount : 0);
                    firstRow = statementDetailIndex - ((GroupTotalPosition == ExportOptions.GroupTotalPosition.Above) ? 0 : childTreeCount);
                }

                var deltaVarianceColumns = from column in Metadata.GetDeltaVarianceColumns()
                                           select column.ColumnIndex;

                foreach (var columnIndex in deltaVarianceColumns)
                {
                    var range = CurrentSheet[firstRow, columnIndex, lastRow, columnIndex];
                    ApplyPositiveNegativeFormatting(range, statementDetail.LowerIsBetter);
                }
            }
        }

        /// <summary>
        /// Adds two rules, below zero and above zero, so a value of exactly zero gets neither
        /// colour. With lowerIsBetter a decrease shows green and an increase red.
        /// </summary>
        private static void ApplyPositiveNegativeFormatting(IRange range, bool lowerIsBetter)
        {
            var negativeFormatting = range.ConditionalFormats.AddCondition();
            negativeFormatting.FormatType = ExcelCFType.CellValue;
            negativeFormatting.FirstFormula = "0";
            negativeFormatting.Operator = ExcelComparisonOperator.Less;
            negativeFormatting.FontColorRGB = lowerIsBetter ? FinancialStatementsColours.Green.ColorValue : FinancialStatementsColours.Red.ColorValue;

            var positiveFormatting = range.ConditionalFormats.AddCondition();
            positiveFormatting.FormatType = ExcelCFType.CellValue;
            positiveFormatting.FirstFormula = "0";
            positiveFormatting.Operator = ExcelComparisonOperator.Greater;
            positiveFormatting.FontColorRGB = lowerIsBetter ? FinancialStatementsColours.Red.ColorValue : FinancialStatementsColours.Green.ColorValue;
        }

        /// <summary>
        /// Each identifier is paired with the sheet row of the detail it names, at the same nesting
        /// as the calculation row.
        /// </summary>
        private IEnumerable<(string key, int rowIndex)> GetCalculationDependencies(IVertex statementDetail, RowKey rowKey)
        {
            return statementDetail.DependencyIdentifiers.Select(identifier =>
            {
                var dependency = StatementDetails.SingleOrDefault(sd => sd.Identifier == identifier);
                if (dependency == null)
                {
                    // Referenced statement details are excluded from this workbook because they have not been added to the financial statement/mapping table yet.
                    return (key: identifier, rowIndex: 0);
                }

                // The dependency's name replaces the first key segment and the rest of the path is
                // kept. Example: calculation row [Gross Margin, North] depending on Revenue looks
                // up [Revenue, North].
                var currentRowKey = new RowKey(new[] { dependency.Name }.Concat(rowKey.Skip(1)));
                var rowIndex = RowKeyIndexer.GetRowIndex(currentRowKey);

                return (key: identifier, rowIndex);
            });
        }

        private IEnumerable<(string key, int rowIndex)> GetAdditionalRowDependencies(Dorlavex.FS.Models.StatementDetail statementDetail, RowKey rowKey)
        {
            return statementDetail.ParsedExpression.FunctionCalls.Select(fc =>
            {
                // The function call content is used both as the bracketed key to replace and as
                // the first segment of the looked-up row key.
                var currentRowKey = new RowKey(new[] { fc.Content }.Concat(rowKey.Skip(1)));
                var rowIndex = RowKeyIndexer.GetRowIndex(currentRowKey);
                return (key: fc.Content, rowIndex);
            });
        }

        private bool IsMainRow(IRow row)
        {
            // "Suspense" is treated as a main row even though no statement detail has that name.
            return StatementDetails.Any(sd => sd.Name == row.Key) || row.Key == "Suspense";
        }

        /// <summary>
        /// True if any dependency identifier has no statement detail or points to a hidden one.
        /// Function-call dependencies are not checked here.
        /// </summary>
        private bool IsReferenceHidden(IVertex statementDetail)
        {
            return statementDetail.DependencyIdentifiers.Any(identifier =>
            {
                var dependency = StatementDetails.SingleOrDefault(sd => sd.Identifier == identifier);
                return dependency == null || dependency.IsHidden;
            });
        }

        private bool IsHiddenRow(RowKey rowKey)
        {
            var statementDetail = StatementDetails.SingleOrDefault(sd => sd.Name == rowKey.First());
            return statementDetail != null && statementDetail.IsHidden;
        }

        private static bool DoesRowOnlyContainDetailRows(IRow row)
        {
            // A child counts as a detail row when its ChildRows is null or empty.
            return row.ChildRows.All(r => r.ChildRows == null || r.ChildRows.Count == 0);
        }

        private static int CountAllChildRows(IRow row)
        {
            // Counts the row plus all descendants recursively; a leaf gives 1.
            return 1 + row.ChildRows.Sum(CountAllChildRows);
        }

        public static string VariancePercentCustomColumnToName(IColumn column)
        {
            // Example: "Budget Variance %" becomes "Budget". Only a trailing suffix is removed.
            return Regex.Replace(column.Name, " Variance %$", string.Empty);
        }

        public static string VarianceValueCustomColumnToName(IColumn column)
        {
            // Example: "Δ Budget" becomes "Budget". Only a leading delta sign and space are
            // removed.
            return Regex.Replace(column.Name, @"^Δ ", string.Empty);
        }
    }
}
