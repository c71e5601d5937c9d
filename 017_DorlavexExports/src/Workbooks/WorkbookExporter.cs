/*
 * Builds a spreadsheet workbook from a processed query result: a Data sheet that holds the column
 * headings, the result rows and any header rows, and optionally a Query sheet that describes the
 * query, followed by a footer over the workbook. Run creates the workbook once and caches it. On
 * later calls it returns the cached workbook without rebuilding it. Rows are written through a
 * shared 1-based cursor, CurrentRowIndex, which every row-writing method reads and advances.
 * Nested queries write only leaf rows, with values inherited from their ancestors. Other queries
 * recurse through child rows and put them into Excel outline groups, placing the group total above
 * or below the children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dorlavex.Exports.Information;
using Dorlavex.Exports.SyncFusion;
using Dorlavex.Exports.Workbooks.FinancialStatements;
using Dorlavex.Exports.Workbooks.Handlers;
using Dorlavex.Exports.Workbooks.InformationPopulation;
using Dorlavex.Exports.Workbooks.PDF.Footer;
using Dorlavex.Exports.Workbooks.PDF.Printing;
using Dorlavex.Exports.Workbooks.WorksheetFitting;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared.Extensions;
using Shared.Threading;
using Syncfusion.XlsIO;
using Dorlavex.Exports.Workbooks.PDF;
using Dorlavex.Exports.Colours;
using Dorlavex.Database.Metadata;
using ExportOptions = Dorlavex.Exports.Workbooks.FinancialStatements.ExportOptions;

namespace Dorlavex.Exports.Workbooks
{
	public class WorkbookExporter : IExporter
	{
		/// <summary>
		/// Row cursor on the current sheet, 1-based as in Excel. It stays at 1 until AddColumns
		/// moves it past the inserted heading band.
		/// </summary>
		protected int CurrentRowIndex { get; private set; } = 1;
		protected bool IncludeAccountCodes { get; set; } = true;
		/// <summary>
		/// Fixed row height used for PDF output. XLSX output relies on row autofit instead.
		/// </summary>
		public const double ROW_HEIGHT = 23.5;
		/// <summary>
		/// Per-row collapse settings keyed by top-level row key. The nested ChildCollapseOptions
		/// are looked up by child key as AddRow descends.
		/// </summary>
		private readonly Dictionary<string, CollapseOptions> _rowCollapseOptions;

		public WorkbookExporter(WorkbookExportRequest exportRequest, StatementExportOptions statementExportOptions)
		{
			QueryXml = exportRequest.Query;
			TableResult = exportRequest.Result;
			CancellationToken = exportRequest.CancellationToken;
			QueryInformationGenerator = exportRequest.QueryInformationGenerator;
			UserDisplayName = exportRequest.UserDisplayName;
			DatePrinted = exportRequest.DatePrinted;
			FileType = exportRequest.FileType;
			// Whatever options the request supplies, the settings below are overwritten. Rows are
			// autofitted only for XLSX, and the heading rows and first column are always set to
			// freeze.
			Options = exportRequest.Options ?? new WorkbookExporterOptions();
			Options.AutoFitRows = FileType == WorkbookExportFileType.XLSX;
			Options.FreezeColumnHeaders = true;
			Options.FreezeColumns = 1;
			Options.TableStyle = true;

			// Each statement option falls back to its default when no StatementExportOptions is
			// given.
			IncludeQueryDetails = statementExportOptions?.IncludeQueryDetails ?? true;
			IncludeAccountCodes = statementExportOptions?.IncludeAccountCodes ?? true;
			CollapseGroupings = statementExportOptions?.CollapseGroupings ?? false;
			GroupTotalPosition = statementExportOptions?.GroupTotalPosition ?? ExportOptions.GroupTotalPosition.Above;

			// Order matters here: VisibleColumns reads IncludeAccountCodes, and GetHeadingCount
			// reads GroupTotalPosition and HasMatrix, so all of these must be assigned first.
			VisibleColumnsExcludingMerged = VisibleColumns().Where(c => c.MergedWith == null).ToList();
			ColumnsByLevel = GetColumnsByLevel.Get(VisibleColumns());
			_rowCollapseOptions = exportRequest.RowCollapseOptions;

			HasMatrix = exportRequest.Query.HasMatrix();
			HeadingRowCount = GetHeadingCount();
		}
		protected bool CollapseGroupings { get; set; }

		protected IWorksheet CurrentSheet { get; private set; }

		protected bool IncludeQueryDetails { get; set; }

		private bool HasMatrix { get; }

		protected ExportOptions.GroupTotalPosition GroupTotalPosition { get; set; }

		protected WorkbookExporterOptions Options { get; }

		private IQueryInformationGenerator QueryInformationGenerator { get; }

		protected int HeadingRowCount { get; }

		protected ITableResult TableResult { get; set; }

		protected IWorkbook Workbook { get; set; }

		protected QueryXml QueryXml { get; }

		protected ICancellationToken CancellationToken { get; }

		private ExcelApplication Application { get; set; }

		private IDictionary<int, IList<IColumn>> ColumnsByLevel { get; }

		private DateTime DatePrinted { get; }

		protected WorkbookExportFileType FileType { get; }

		private string UserDisplayName { get; }

		protected IList<IColumn> VisibleColumnsExcludingMerged { get; }

		/// <summary>
		/// Builds the Data sheet, then the optional Query sheet, then the footer. After this,
		/// CurrentSheet points at the last sheet built.
		/// </summary>
		public IExportResult Run()
		{
			// A workbook already exists, so the earlier result is returned unchanged.
			if (Workbook != null)
			{
				return new WorkbookExportResult(Application, Workbook, FileType);
			}

			var stopWatch = Stopwatch.StartNew();
			CreateEmptyWorkbook();

			AddDataSheet();

			if (IncludeQueryDetails)
			{
				AddQueryDetailsSheet();
			}

			ApplyExportOptions();

			return new WorkbookExportResult(Application, Workbook, FileType);
		}

		protected virtual void AddDataSheet()
		{
			// The Data sheet is created first and then the sheet at position 0 is removed.
			// CurrentSheet is then found by the truncated name rather than by index.
			AddEmptySheet(Language.Data);
			Workbook.Worksheets.Remove(0);
			SetCurrentSheet(Language.Data);
			ApplyPageSetup();

			// With no rows, neither headings nor header rows are written, and CurrentRowIndex
			// stays at 1.
			if (TableResult.Rows.Count == 0)
			{
				SpreadsheetInformationPopulation.OutputNoResults(CurrentSheet);
			}
			else
			{
				AddColumns();

				AddRows();
			}

			AutofitDataSheet();

			new AddColumnGroupGapColumns().Handle(new AddColumnGroupGapColumnsCommand
			{
				CurrentSheet = CurrentSheet,
				HasColumnGroups = HasColumnGroups(),
				HasMatrix = HasMatrix,
				Columns = VisibleColumnsExcludingMerged
			});

			ApplyFreezePane();
		}

		/// <summary>
		/// Adds a name cell under the key "{levels+1}|Name" filled from the row key, so with 2
		/// levels the key is "3|Name".
		/// </summary>
		private void AddHeadingToNameColumn(IRow row, int levelsCount)
		{
			row.Values.Add($"{levelsCount + 1}|Name", row.Key);
		}

		private void ShiftTotalGroupHeading(IRow row, int levelsCount)
		{
			// Picks the first value key containing "Name" that isn't a custom column. If none
			// exists, a name entry is added from the row key instead.
			List<string> keys = row.Values.Keys.Where(key => key.Contains("Name") && !key.Contains("~~Custom~~")).ToList();
			string nameKey = keys.Any() ? keys[0] : null;
			if (nameKey == null)
			{
				AddHeadingToNameColumn(row, levelsCount);
				return;
			}
			// Rows keep their name; a group total with an empty name uses the row key.
			if (row.HeaderRowType == HeaderRowType.TotalGroup && row.Values[nameKey] == "")
			{
				row.Values[nameKey] = row.Key;
			}
		}

		/// <summary>
		/// Gives one sheet row its font, thin grey border and indent, plus optional red negatives,
		/// a fixed PDF height and bold for derived rows.
		/// </summary>
		private void ApplyRowStyling(IRow row, IRange currentRow, CollapseOptions collapseOptions)
		{
			currentRow.CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			currentRow.CellStyle.Font.FontName = "Arial";
			currentRow.CellStyle.Font.Size = 10;

			currentRow.BorderAround(ExcelLineStyle.Thin);
			currentRow.Borders.ColorRGB = FinancialStatementsColours.GreyG3.ColorValue;
			currentRow.IndentLevel = 1;

			if (Options.UserStyleSettings.redNegatives)
			{
				// Conditional format: any cell in the row whose value is less than 0 gets a red
				// font.
				var conditional = currentRow.ConditionalFormats.AddCondition();
				conditional.FormatType = ExcelCFType.CellValue;
				conditional.FirstFormula = "0";
				conditional.Operator = ExcelComparisonOperator.Less;
				conditional.FontColorRGB = FinancialStatementsColours.Red.ColorValue;
			}

			if (FileType == WorkbookExportFileType.PDF)
			{ 
				currentRow.RowHeight = ROW_HEIGHT;
			}

			// A darker top edge is drawn on row 2 for trial balances and on row 3 otherwise. It is
			// also drawn for a collapsed group when totals sit below and the row's Index is 1.
			var showTotalsBorderColour = (CurrentRowIndex == 2 && QueryXml.IsTrialBalance())
				|| (CurrentRowIndex == 3 && !QueryXml.IsTrialBalance())
				|| (collapseOptions != null && collapseOptions.Collapse
					&& GroupTotalPosition == ExportOptions.GroupTotalPosition.Below && row.Index == 1);

			if (showTotalsBorderColour)
			{
				currentRow.Borders[ExcelBordersIndex.EdgeTop].ColorRGB = FinancialStatementsColours.GreyG9.ColorValue;
			}
			if (row.IsDerived && Options.UserStyleSettings.bold)
			{
				currentRow.CellStyle.Font.Bold = true;
			}
		}

		/// <summary>
		/// Writes a parent row's own values as a bold totals line and advances the cursor by one.
		/// </summary>
		private void AddValuesToRowsWithChildren(IList<IRow> rowPath, CollapseOptions collapseOptions)
		{
			var currentRow = GetCurrentRow();
			ApplyRowStyling(rowPath.Last(), currentRow, collapseOptions);

			AddValues(rowPath);

			currentRow.CellStyle.Font.Bold = true;
			CurrentRowIndex++;
		}

		/// <summary>
		/// Recursively writes a row and its descendants. rowPath holds the chain from the top-level
		/// row down to the current row. A parent's totals line goes before or after its children,
		/// and the children are then grouped as an outline.
		/// </summary>
		protected virtual void AddRow(IList<IRow> rowPath, CollapseOptions collapseOptions)
		{
			var levelCount = QueryXml.View.Levels.Count;
			var row = rowPath.Last();
			if (row.ChildRows.Any())
			{
				var startRow = CurrentRowIndex;
				if (!IncludeAccountCodes)
				{
					AddHeadingToNameColumn(row, levelCount);
				}

				if (GroupTotalPosition == ExportOptions.GroupTotalPosition.Above)
				{
					AddValuesToRowsWithChildren(rowPath, collapseOptions);
				}

				foreach (IRow row2 in row.ChildRows)
				{
					// Without parent options or a child key, the child gets null and its grouping
					// falls back to CollapseGroupings.
					var childCollapseOptions = collapseOptions != null && row2.Key != null
						? collapseOptions.ChildCollapseOptions.ValueOrDefault(row2.Key)
						: null;
					AddRow(rowPath.Concat(new[] { row2 }).ToList(), childCollapseOptions);
				}

				if (GroupTotalPosition == ExportOptions.GroupTotalPosition.Below)
				{
					AddValuesToRowsWithChildren(rowPath, collapseOptions);
				}

				// The range covers only the child rows. With totals Above and startRow 10, the
				// total is at 10, the children are at 11–14 and the cursor ends at 15, so rows
				// 11–14 are grouped. With totals Below, the children are at 10–13 and the total at
				// 14, so the range is 10 to 15−2 = 13.
				var firstIndex = GroupTotalPosition == ExportOptions.GroupTotalPosition.Above ? startRow + 1 : startRow;
				var lastIndex = GroupTotalPosition == ExportOptions.GroupTotalPosition.Above ? CurrentRowIndex - 1 : CurrentRowIndex - 2;
				CurrentSheet[firstIndex, 1, lastIndex, 1].Group(ExcelGroupBy.ByRows, collapseOptions?.Collapse ?? CollapseGroupings);
			}
			else
			{
				if (!IncludeAccountCodes && !row.IsSpacer)
				{
					ShiftTotalGroupHeading(row, levelCount);
				}

				ApplyRowStyling(row, GetCurrentRow(), collapseOptions);

				AddValues(rowPath);

				CurrentRowIndex++;
			}
		}

		/// <summary>
		/// For a trial balance with totals above, header rows go back into the heading band that
		/// AddColumns inserted. There, HeadingRowCount is 1 + header count and the cursor sits at
		/// header count + 2, so this returns 2.
		/// </summary>
		private int GetHeaderRowIndex()
		{
			if (QueryXml.IsTrialBalance() && GroupTotalPosition == ExportOptions.GroupTotalPosition.Above)
			{
				return CurrentRowIndex - TableResult.HeaderRows.Count;
			}
			return CurrentRowIndex;
		}
		private void AddHeaderRows()
		{
			var columnCount = VisibleColumnsExcludingMerged.Count;
			// Example: with 3 header rows, writing starts at row 2 and fills rows 2–4, leaving
			// rowIndex at 5. That is not greater than the cursor (5), so the cursor is left
			// unchanged. Elsewhere, header rows are appended and the cursor moves past them.
			var rowIndex = GetHeaderRowIndex();

			foreach (IRow headerRow in TableResult.HeaderRows)
			{
				foreach (IColumn column in GetColumnsForRow(headerRow))
				{
					OutputValue(headerRow, column, rowIndex);
				}
				var currentRow = CurrentSheet[rowIndex, 1, rowIndex, columnCount];
				currentRow.CellStyle.Font.Bold = true;

				// Share-format views show header values with two decimals and thousands
				// separators.
				if (QueryXml.View.Format == "Share")
				{
					currentRow.NumberFormat = "#,##0.00";
				}
				rowIndex++;
			}

			if (rowIndex > CurrentRowIndex)
			{
				CurrentRowIndex = rowIndex;
			}
		}

		/// <summary>
		/// Header rows are written before the body when totals sit above and after it when totals
		/// sit below.
		/// </summary>
		protected virtual void AddRows()
		{
			if (GroupTotalPosition == ExportOptions.GroupTotalPosition.Above)
			{
				AddHeaderRows();
			}

			if (QueryXml.IsNesting())
			{
				AddGridNestedRows(TableResult.Rows, null);
			}
			else
			{
				AddGridRows();
			}

			if (GroupTotalPosition == ExportOptions.GroupTotalPosition.Below)
			{
				AddHeaderRows();
			}
		}

		protected virtual void AddGridRows()
		{
			foreach (var row in TableResult.Rows)
			{
				// Runs the cancellation check once per top-level row before that row and its
				// descendants are written.
				new ExportRowChecker(CancellationToken).ShouldCheckForTimeout(row);
				AddRow(new List<IRow> { row }, CollapseOptionsForTopLevelRow(row));
			}
		}

		protected void AddValue(IList<IRow> rowPath, IColumn column)
		{
			OutputValue(rowPath.Last(), column, CurrentRowIndex);
		}

		protected virtual void ApplyExportOptions()
		{
			new AddFooter().Handle(new AddFooterCommand
			{
				Workbook = Workbook,
				UserDisplayName = UserDisplayName,
				DatePrinted = DatePrinted
			});
		}

		/// <summary>
		/// Blank formats leave the cell untouched. Otherwise the cell gets the number format, right
		/// alignment and an indent.
		/// </summary>
		protected void ApplyStandardColumnFormatting(int columnIndex, int rowIndex, string columnFormat)
		{
			if (string.IsNullOrWhiteSpace(columnFormat))
			{
				return;
			}

			CurrentSheet[rowIndex, columnIndex].NumberFormat = FixColumnFormatToNotBreakExportIfNeeded(columnFormat);
			CurrentSheet[rowIndex, columnIndex].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
			CurrentSheet[rowIndex, columnIndex].CellStyle.IndentLevel = 1;
		}

		protected IList<IColumn> GetColumnsForRow(IRow currentRow)
		{
			// Level-0 rows, or results with a single column level, use the first level's columns.
			// Other rows use the columns registered for their own level.
			var columns = currentRow.Level == 0 || ColumnsByLevel.Keys.Count == 1
				? ColumnsByLevel.Values.First()
				: ColumnsByLevel[currentRow.Level];
			if (!IncludeAccountCodes && columns[0].ID.Contains("Code"))
			{
				columns.RemoveAt(0);
			}
			return columns;
		}

		protected void OutputValue(IRow row, IColumn column, int rowIndex)
		{
			// The column's position in the row's column list, plus 1, gives the 1-based sheet
			// column.
			var columnIndex = GetColumnsForRow(row).IndexOf(column) + 1;
			var value = row.RawValues.ValueOrDefault(column.ID);
			// The raw value is preferred, and the formatted value is used only when the raw one is
			// null or DBNull.
			if (value == null || value == DBNull.Value)
			{
				value = row.Values.ValueOrDefault(column.ID);
			}
			switch (column.DataType)
			{
				case "Boolean":
					// Values that can be converted become the localized True/False text. If
					// conversion throws, the error is swallowed and finally writes the value
					// unchanged.
					try
					{
						if (value != null && value != DBNull.Value)
						{
							value = Convert.ToBoolean(value) ? Language.True : Language.False;
						}
					}
					catch
					{
						// ignored
					}
					finally
					{
						// Display value as-is
						SpreadsheetInformationPopulation.OutputValue(CurrentSheet, rowIndex, columnIndex, value);
					}

					break;
				case "Date":
					try
					{
						// Blank strings are written as text rather than converted. A failed
						// DateTime conversion also falls back to writing the value as-is.
						if (value is string && string.IsNullOrWhiteSpace((string)value))
						{
							SpreadsheetInformationPopulation.OutputValue(CurrentSheet, rowIndex, columnIndex, value);
						}
						else
						{
							CurrentSheet[rowIndex, columnIndex].DateTime = Convert.ToDateTime(value);
						}
					}
					catch (Exception)
					{
						// Display value as-is
						SpreadsheetInformationPopulation.OutputValue(CurrentSheet, rowIndex, columnIndex, value);
					}

					break;
				case "Text":

					// For company queries, the first column takes the formatted value instead of
					// the raw one.
					if (QueryXml.IsCompany() && columnIndex == 1)
					{
						var val = row.Values.ValueOrDefault(column.ID);
						SpreadsheetInformationPopulation.AddText(CurrentSheet, rowIndex, columnIndex, val);
						break;
					}
					SpreadsheetInformationPopulation.AddText(CurrentSheet, rowIndex, columnIndex, value as string);
					break;

				case "Paragraph":
					SpreadsheetInformationPopulation.AddText(
						CurrentSheet,
						rowIndex,
						columnIndex,
						Options.TruncateParagraphPropertyValues
							? Property.TruncateAndFormatParagraphProperty(value as string)
							: value as string
						);
					break;

				default:
					// Decimals are turned into double before being written.
					if (value is decimal)
					{
						value = Convert.ToDouble(value);
					}

					// Display value as-is
					SpreadsheetInformationPopulation.OutputValue(CurrentSheet, rowIndex, columnIndex, value);
					break;
			}

			// Number formats are skipped on heading and spacer rows, which are merged into a
			// single label cell.
			if (!row.IsHeading && !row.IsSpacer)
			{
				ApplyStandardColumnFormatting(columnIndex, rowIndex, column.Format);
			}
		}

		/// <summary>
		/// Cuts names to 31 characters, the Excel sheet-name limit. Both sheet creation and lookup
		/// go through it, so the two names always match.
		/// </summary>
		private static string SetWorksheetName(string name)
		{
			if (name != null && name.Length > 31)
			{
				name = name.Substring(0, 31);
			}

			return name;
		}
		private void AddColumn(IColumn tableResultColumn)
		{
			new AddColumn().Handle(new AddColumnCommand
			{
				Column = tableResultColumn,
				CurrentSheet = CurrentSheet,
				FileType = FileType,
				QueryXml = QueryXml,
				VisibleColumns = VisibleColumnsExcludingMerged,
				IncludeGroup = HasMatrix && !QueryXml.IsTrialBalance(),
				IncludeSubtitle = !QueryXml.IsTrialBalance()
			});
		}

		private void AddColumns()
		{
			// Inserts the heading band at the top. While the loop and SetRepeatingRows run,
			// CurrentRowIndex is still 1, so the repeated print rows start at row 1.
			CurrentSheet.InsertRow(1, HeadingRowCount);

			foreach (IColumn tableResultColumn in VisibleColumnsExcludingMerged)
			{
				AddColumn(tableResultColumn);
			}

			new SetRepeatingRows().Handle(new SetRepeatingRowsCommand
			{
				WorkSheet = CurrentSheet,
				FirstHeaderRowIndex = CurrentRowIndex,
				HeaderRowCount = HeadingRowCount
			});

			CurrentRowIndex = HeadingRowCount + 1;
		}

		/// <summary>
		/// Heading rows: a trial balance uses 1, plus its header rows unless totals sit below.
		/// Other queries use 2, or 3 when a matrix adds a group row.
		/// </summary>
		private int GetHeadingCount()
		{
			if (QueryXml.IsTrialBalance())
			{
				if (GroupTotalPosition != ExportOptions.GroupTotalPosition.Below)
				{
					return 1 + TableResult.HeaderRows.Count;
				}

				return 1;
			}

			if (!HasMatrix)
			{
				return 2;
			}

			return 3;
		}


		private void AddEmptySheet(string name = null)
		{
			name = SetWorksheetName(name);

			if (name == null)
			{
				Workbook.Worksheets.Create();
			}
			else
			{
				Workbook.Worksheets.Create(name);
			}

			// The newly created sheet, taken as the last in the collection, places outline summary
			// rows below their detail only when totals sit below, matching the ranges AddRow
			// groups.
			Workbook.Worksheets[Workbook.Worksheets.Count - 1].PageSetup.IsSummaryRowBelow = GroupTotalPosition == ExportOptions.GroupTotalPosition.Below;
		}

		/// <summary>
		/// Fills gaps in a leaf row: for each result column it has no value for, the parents are
		/// searched nearest first, and a found value is stored into the row itself. For a path
		/// A→B→C, a column empty in C but set in B takes B's value.
		/// </summary>
		private void AddGridNestedRow(IRow row, IReadOnlyCollection<IRow> parentRows)
		{
			foreach (IColumn column in TableResult.Columns)
			{
				var value = row.Values.ContainsKey(column.ID)
					? row.Values[column.ID]
					: null;
				foreach (IRow parentRow in parentRows.AsEnumerable().Reverse())
				{
					if (value != null)
					{
						break;
					}

					value = parentRow.Values.ContainsKey(column.ID)
						? parentRow.Values[column.ID]
						: null;
					row.Values[column.ID] = value;
				}
			}

			AddValues(parentRows.Concat(new[] { row }).ToList());
			CurrentRowIndex++;
		}

		/// <summary>
		/// Only rows without children are written. Each branch row is added to the parent path
		/// passed down, so nested output gets no totals lines, styling or outline groups.
		/// </summary>
		private void AddGridNestedRows(List<IRow> rows, List<IRow> parentRows)
		{
			if (parentRows == null)
			{
				parentRows = new List<IRow>();
			}

			foreach (IRow row in rows)
			{
				if (row.ChildRows.Count == 0)
				{
					AddGridNestedRow(row, parentRows);
				}
				else
				{
					var allRows = new List<IRow>(parentRows);
					allRows.Add(row);
					AddGridNestedRows(row.ChildRows, allRows);
				}
			}
		}

		/// <summary>
		/// Switches CurrentSheet to the new Query sheet, fills it with the generated query
		/// information and autofits it.
		/// </summary>
		private void AddQueryDetailsSheet()
		{
			AddEmptySheet(Language.Query);
			SetCurrentSheet(Language.Query);

			new PopulateQueryInformationSheet().Handle(new PopulateQueryInformationSheetCommand
			{
				Worksheet = CurrentSheet,
				QueryInformation = QueryInformationGenerator.Generate()
			});

			AutofitQueryInformationSheet();
		}

		/// <summary>
		/// Writes each column of the last row in the path at the cursor without advancing it. Rows
		/// with children get a grey fill, and heading and spacer rows get merged styling.
		/// </summary>
		protected virtual void AddValues(IList<IRow> rowPath)
		{
			var row = rowPath.Last();
			foreach (IColumn column in GetColumnsForRow(row))
			{
				AddValue(rowPath, column);
			}

			if (row.ChildRows.Any())
			{
				GetCurrentRow().CellStyle.Color = FinancialStatementsColours.GreyG2.ColorValue;
			}

			if (row.IsHeading)
			{
				ApplyHeaderRowStyling(CurrentRowIndex);
			}

			if (row.IsSpacer)
			{
				ApplySpacerRowStyling(CurrentRowIndex);
			}
		}

		/// <summary>
		/// A heading row is styled as a spacer, merged across the visible columns, with bold text.
		/// </summary>
		protected void ApplyHeaderRowStyling(int rowIndex)
		{
			CurrentSheet[rowIndex, 1, rowIndex, VisibleColumnsExcludingMerged.Count].CellStyle.Font.Bold = true;
			ApplySpacerRowStyling(rowIndex);
		}

		/// <summary>
		/// Merges the row across all visible columns and hides its outer and inner side borders by
		/// painting them white.
		/// </summary>
		protected void ApplySpacerRowStyling(int rowIndex)
		{
			var spacerRow = CurrentSheet[rowIndex, 1, rowIndex, VisibleColumnsExcludingMerged.Count];
			spacerRow.Merge();
			spacerRow.BorderAround(ExcelLineStyle.None);
			foreach (Syncfusion.XlsIO.IRange cell in spacerRow.Cells)
			{
				cell.Borders[ExcelBordersIndex.EdgeLeft].Color = ExcelKnownColors.White;
				cell.Borders[ExcelBordersIndex.EdgeRight].Color = ExcelKnownColors.White;
			}

			// From row 4 on, the row before the spacer gets a thin grey bottom edge when its first
			// cell is not empty.
			if (rowIndex > 3)
			{
				var belowSpacer = CurrentSheet[rowIndex - 1, 1, rowIndex - 1, VisibleColumnsExcludingMerged.Count];
				if (belowSpacer.Cells[0].Value != "")
				{
					belowSpacer.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
					belowSpacer.Borders[ExcelBordersIndex.EdgeBottom].ColorRGB = FinancialStatementsColours.GreyG3.ColorValue;
				}
			}
		}

		private void ApplyFreezePane()
		{
			if (QueryXml.IsNesting())
			{
				Options.FreezeColumnHeaders = true;

				if (QueryXml.View.FreezeCategoryColumns)
				{
					if (TableResult.Columns.Any(c => c.IsProperty))
					{
						// For nested queries with frozen category columns, freezing runs through
						// the last property column. With property columns at positions 0–2,
						// FreezeColumns becomes 3.
						Options.FreezeColumns = TableResult.Columns.IndexOf(TableResult.Columns.Last(c => c.IsProperty)) + 1;
					}
				}
			}

			var freezePaneRow = Options.FreezeColumnHeaders ? HeadingRowCount : 0;

			if (freezePaneRow != 0 || Options.FreezeColumns != 0)
			{
				// The freeze cell sits just below and right of the frozen area. With 2 heading
				// rows and 1 frozen column, that is cell (3, 2), which freezes rows 1–2 and column
				// A.
				CurrentSheet[(freezePaneRow + 1), (Options.FreezeColumns + 1)].FreezePanes();
			}
		}

		private void ApplyPageSetup()
		{
			CurrentSheet.PageSetup.TopMargin = 0.88;
			CurrentSheet.PageSetup.BottomMargin = 0.66;
			CurrentSheet.PageSetup.LeftMargin = 0.33;
			CurrentSheet.PageSetup.RightMargin = 0.33;
			CurrentSheet.PageSetup.HeaderMargin = 0.33;
			CurrentSheet.PageSetup.FooterMargin = 0.33;
		}

		private void AutofitDataSheet()
		{
			new DefaultWorksheetFitter().Handle(new DefaultWorksheetFitterCommand
			{
				Worksheet = CurrentSheet,
				ShouldAutofitRows = Options.AutoFitRows
			});
		}

		private void AutofitQueryInformationSheet()
		{
			new DefaultWorksheetFitter().Handle(new DefaultWorksheetFitterCommand
			{
				Worksheet = CurrentSheet,
				ShouldAutofitRows = Options.AutoFitRows
			});
		}

		private void CreateEmptyWorkbook()
		{
			Application = ExcelApplicationFactory.Create();
			Workbook = Application.CreateEmptyWorkbook();
		}

		/// <summary>
		/// Number formats beginning with a comma get a leading "#", so ",0.00" becomes "#,0.00".
		/// </summary>
		private string FixColumnFormatToNotBreakExportIfNeeded(string columnFormat)
		{
			if (columnFormat.StartsWith(",", StringComparison.Ordinal))
			{
				columnFormat = "#" + columnFormat;
			}
			return columnFormat;
		}

		/// <summary>
		/// Range over the cursor row across the visible, non-merged columns, the span every row
		/// style uses.
		/// </summary>
		private IRange GetCurrentRow()
		{
			return CurrentSheet[CurrentRowIndex, 1, CurrentRowIndex, VisibleColumnsExcludingMerged.Count];
		}

		private bool HasColumnGroups()
		{
			return TableResult.Columns.Any(c => !string.IsNullOrWhiteSpace(c.Group));
		}

		private void SetCurrentSheet(string name)
		{
			name = SetWorksheetName(name);
			CurrentSheet = Workbook.Worksheets[name];
		}

		/// <summary>
		/// Returns null when the row has no key or no collapse options were supplied. AddRow then
		/// falls back to CollapseGroupings.
		/// </summary>
		protected CollapseOptions CollapseOptionsForTopLevelRow(IRow row)
		{
			if (row.Key == null || _rowCollapseOptions == null)
			{
				return null;
			}

			return _rowCollapseOptions.ValueOrDefault(row.Key);
		}

		private List<IColumn> VisibleColumns()
		{
			// Hidden columns are excluded, and when account codes are off the first remaining
			// column is dropped too.
			var visible = TableResult.Columns.Where(c => !c.IsHidden).ToList();

			if (!IncludeAccountCodes)
			{
				visible.RemoveAt(0);
			}

			return visible;
		}
	}
}
