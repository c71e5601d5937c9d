/*
 * Builds a Spire.Xls workbook from a query's TableResult and serialises it to XLSX or PDF bytes.
 * The Result getter builds it once: it loads the licence, creates an empty workbook under an en-US
 * culture and registers palette colours. It then fills a data sheet (headers, rows, outline
 * grouping, conditional formats, autofit, gap columns, freeze panes) and a query information
 * sheet. Writing goes through the shared CurrentSheet and CurrentRowIndex, so SetCurrentSheet must
 * come first and columns must be written before rows and rows before formatting. Nested queries
 * take their own row path, which fills blank cells from ancestor rows. Virtual members let
 * subclasses change headings, colours and value output.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Exports;
using Dorlavex.Exports.Colours;
using Dorlavex.Exports.Information;
using Dorlavex.Exports.Workbooks;
using Dorlavex.Master;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Shared.Extensions;
using Shared.Threading;
using Spire.Xls;
using Spire.Xls.Core;
using Spire.Xls.Core.Spreadsheet;
using Spire.Xls.Core.Spreadsheet.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Diagnostics;
using static Dorlavex.Exports.Workbooks.GetColumnInitialFromNumber;

namespace Dorlavex.Models.QueryExporters
{
    public class WorkbookExporter : IExporter
    {
        /// <summary>
        /// Thousands separator with two decimals; applied to the table header rows when the view
        /// format is "Share".
        /// </summary>
        protected const string DecimalFormatString = "#,##0.00";
        /// <summary>
        /// Added to each autofitted width and height, so an autofit width of 20 becomes 23.
        /// </summary>
        private const int CELL_PADDING = 3;

        public WorkbookExporter(TableResult tableResult, QueryXml queryXml, MasterContext masterContext, int databaseID, Dorlavex.Database.Metadata.DatabaseMetadata databaseMetadata, WorkbookExportFileType fileType, ExportTimeoutChecker exportTimeoutChecker = null, WorkbookExporterOptions options = null)
        {
            DatabaseMetadata = databaseMetadata;
            DatabaseID = databaseID;
            MasterContext = masterContext;
            QueryXml = queryXml;
            TableResult = tableResult;
            ExportTimeoutChecker = exportTimeoutChecker;
            ExportFileType = fileType;
            Options = options ?? new WorkbookExporterOptions();

            // Computed once from the visible columns, merged ones included; GetColumnsForRow reads
            // this to place each value in a row.
            ColumnsByLevel = GetColumnsByLevel.Get(VisibleColumns());
        }

        /// <summary>
        /// Maps each colour from GetCustomColors to the palette index SetUpCustomColors gave it,
        /// starting at 24.
        /// </summary>
        public Dictionary<Color, int> CustomColors { get; set; } = new Dictionary<Color, int>();
        public WorkbookExportFileType ExportFileType { get; }
        public QueryXml QueryXml { get; }

        public Workbook Result
        {
            // The first access builds both sheets and stores the workbook in Workbook; later
            // accesses return that same instance without rebuilding.
            get
            {
                if (Workbook != null)
                {
                    return Workbook;
                }

                var timer = Stopwatch.StartNew();

                LoadSpireLicence();

                // Only workbook creation runs under en-US; the previous culture is restored on
                // dispose, before any sheet is filled.
                using (EN_US_FormulaCultureContext.AsCurrent())
                {
                    CreateEmptyWorkbook();
                }

                SetUpCustomColors();
                AddDataSheet();
                AddQueryInformationSheet();

                return Workbook;
            }
        }

        public byte[] ResultAsPdf
        {
            get
            {
                // Each access serialises the workbook again into a fresh stream, building it first
                // through Result if needed.
                var stream = new MemoryStream();
                Result.Version = ExcelVersion.Version2013;
                Result.SaveToStream(stream, FileFormat.PDF);
                return stream.ToArray();
            }
        }

        public byte[] ResultAsXlsx
        {
            get
            {
                var stream = new MemoryStream();
                // The version is set to 2013 before saving so the XLSX output matches the format
                // passed to SaveToStream.
                Result.Version = ExcelVersion.Version2013;
                Result.SaveToStream(stream, FileFormat.Version2013);
                return stream.ToArray();
            }
        }

        protected Worksheet CurrentSheet { get; set; }
        /// <summary>
        /// 1-based index of the next sheet row to write. AddColumns sets it to 3,
        /// RemoveColumnGroupRowIfNotNeeded may lower it to 2, and every written row increments it.
        /// </summary>
        protected int CurrentRowIndex { get; set; } = 1;
        protected int DatabaseID { get; }
        protected DatabaseMetadata DatabaseMetadata { get; }
        protected ExportTimeoutChecker ExportTimeoutChecker { get; }
        /// <summary>
        /// Set when two adjacent group header cells are merged and cleared when the group row is
        /// deleted; AddColumnGroupGapColumns inserts gap columns only when it is true.
        /// </summary>
        protected bool HasMergedGroupHeaderCells { get; set; }
        protected MasterContext MasterContext { get; }
        protected WorkbookExporterOptions Options { get; set; }

        /// <summary>
        /// Number of top rows frozen: the column header rows (1 or 2) from AddColumns plus one for
        /// each table header row from AddRows.
        /// </summary>
        protected int RowsToFreeze { get; set; }

        protected TableResult TableResult { get; set; }

        protected Workbook Workbook { get; set; }
        /// <summary>
        /// For each row level, the ordered columns whose values that row writes; a column's
        /// position in the list gives its sheet column.
        /// </summary>
        private IDictionary<int, IList<IColumn>> ColumnsByLevel { get; }

        /// <summary>
        /// Wraps the lazily built workbook together with the requested file type.
        /// </summary>
        public IExportResult Run() => new LegacyExportResult(Result, ExportFileType);

        /// <summary>
        /// Called at the start of the first Result build, before the workbook is created.
        /// </summary>
        protected static void LoadSpireLicence()
        {
            DocumentExporter.SpireLicence();
        }

        protected virtual void AddColumn(TableResult.Column tableResultColumn)
        {
            // 1-based sheet column: the column's position among the visible, unmerged columns plus
            // one.
            int currentColumnIndex = WorksheetColumnIndexForTableResultColumn(tableResultColumn);
            var previousColumnIndex = currentColumnIndex - 1;

            // Grows the sheet when the column to write lies past its current last column.
            if (CurrentSheet.LastColumn < currentColumnIndex)
            {
                CurrentSheet.InsertColumn(currentColumnIndex);
            }

            // Row 1 holds group names and row 2 holds column titles.
            AddText(1, currentColumnIndex, tableResultColumn.Group);
            var header = CurrentSheet[1, currentColumnIndex];
            header.Style.Font.IsBold = true;
            header.Style.HorizontalAlignment = HorizontalAlignType.Center;
            header.Style.VerticalAlignment = VerticalAlignType.Center;


            // Adjacent columns with the same non-blank group share one header cell. With columns B
            // and C both in "Sales", B1:C1 is merged; a third such column D starts MergeCells
            // inside B1:C1, so the merge widens to B1:D1.
            if (currentColumnIndex > 1)
            {
                var previousCell = CurrentSheet[1, previousColumnIndex];
                if (!string.IsNullOrWhiteSpace(previousCell.Value) && previousCell.Value == tableResultColumn.Group)
                {
                    MergeCells(1, previousColumnIndex, 1, currentColumnIndex);
                    HasMergedGroupHeaderCells = true;
                }
            }

            var text = tableResultColumn.Title;
            var group = tableResultColumn.Group;

            if (!string.IsNullOrWhiteSpace(tableResultColumn.Subtitle))
            {
                text = text + Environment.NewLine + tableResultColumn.Subtitle;
            }

            // For nested queries the group name goes in front of the title, because
            // RemoveColumnGroupRowIfNotNeeded deletes the group row for them.
            if (QueryXml.IsNesting())
            {
                text = group + " " + text;
            }

            AddText(2, currentColumnIndex, text);

            CurrentSheet[2, currentColumnIndex].Style.Font.IsBold = true;

            // Right-aligns number column titles so they line up with the values below them.
            if (tableResultColumn.DataType == "Number")
            {
                CurrentSheet[2, currentColumnIndex].Style.HorizontalAlignment = HorizontalAlignType.Right;
            }

            // A column whose AppendTo names the ID of the column just before it shares that
            // column's title cell in row 2. previousColumnIndex - 1 turns the 1-based sheet index
            // into a 0-based list index.
            if (currentColumnIndex > 1)
            {
                if (!string.IsNullOrWhiteSpace(tableResultColumn.AppendTo))
                {
                    var precedingColumn = VisibleColumnsExcludingMerged()[previousColumnIndex - 1];
                    if (tableResultColumn.AppendTo == precedingColumn.ID)
                    {
                        MergeCells(2, previousColumnIndex, 2, currentColumnIndex);
                    }
                }
            }
        }

        protected virtual void AddColumns()
        {
            //There will always be at least one group header row
            CurrentSheet.InsertRow(1, 2);
            foreach (var column in VisibleColumnsExcludingMerged())
            {
                AddColumn(column);
            }

            // Both header rows are written, so data starts at row 3. If row 1 is then removed,
            // CurrentRowIndex becomes 2 and RowsToFreeze is 1 instead of 2.
            CurrentRowIndex = 3;
            RemoveColumnGroupRowIfNotNeeded();
            RowsToFreeze = CurrentRowIndex - 1;
        }

        protected virtual void AddDataSheet()
        {
            // The sheet is created and then selected by the same name, so CurrentSheet points at
            // it for every following step.
            AddEmptySheet(Language.Data);
            SetCurrentSheet(Language.Data);

            // With no rows nothing but the no-results text in A1 is written, and RowsToFreeze
            // stays 0.
            if (TableResult.Rows.Count == 0)
            {
                OutputNoResults();
            }
            else
            {
                AddColumns();
                AddRows();
            }

            // Autofit runs before the gap columns are inserted, so the gap columns keep their
            // fixed width of 5, and freezing comes last because it uses RowsToFreeze as AddColumns
            // and AddRows left it.
            AutoFit();
            AddColumnGroupGapColumns();
            AddHeading();

            ApplyFreezePane();
        }

        protected virtual void AddEmptySheet(string name = null)
        {
            // Names longer than 31 characters are cut; a null name lets Spire choose the sheet
            // name.
            name = SetWorksheetName(name);
            if (name == null)
            {
                Workbook.CreateEmptySheet();
            }
            else
            {
                Workbook.CreateEmptySheet(name);
            }

            // A newly created sheet is the last one in the collection.
            var worksheet = Workbook.Worksheets[Workbook.Worksheets.Count - 1];
            worksheet.SetLastColumn(1);
            worksheet.SetLastRow(1);

            // For some reason Spire defaults to a summary row below, which we don't want.
            worksheet.PageSetup.IsSummaryRowBelow = false;
        }

        /// <summary>
        /// For each column with no value in this row, looks through the ancestors from nearest to
        /// root and stores the first non-null value in row.Values. For example, a leaf row with no
        /// "Region" value under a parent with Region "North" is written with "North", which repeats
        /// the category labels on every row.
        /// </summary>
        protected virtual void AddGridNestedRow(TableResult.Row row, List<TableResult.Row> parentRows)
        {
            foreach (var column in TableResult.Columns)
            {
                var value = row.Values.ContainsKey(column.ID) ? row.Values[column.ID] : null;

                foreach (var parentRow in parentRows.AsEnumerable().Reverse())
                {
                    if (value != null) break;
                    value = parentRow.Values.ContainsKey(column.ID) ? parentRow.Values[column.ID] : null;
                    row.Values[column.ID] = value;
                }
            }

            AddValues(row);

            // Rows that have child rows are written bold and grey.
            if (row.HasChildRows)
            {
                GetCurrentRow().Style.Font.IsBold = true;
                GetCurrentRow().Style.Color = StandardColours.Grey.ColorValue;
            }

            CurrentRowIndex++;
        }

        /// <summary>
        /// Walks the tree depth first: each row is written, then its children, which are grouped
        /// into an expanded outline level below it.
        /// </summary>
        protected virtual void AddGridNestedRows(List<TableResult.Row> rows, List<TableResult.Row> parentRows)
        {
            if (parentRows == null)
                parentRows = new List<TableResult.Row>();

            foreach (var row in rows)
            {
                // Runs the timeout checker's row check before every row, at every nesting depth.
                new ExportRowChecker(ExportTimeoutChecker).ShouldCheckForTimeout(row);

                if (row.Rows.Count == 0)
                {
                    AddGridNestedRow(row, parentRows);
                }
                else
                {
                    // A copy, so that sibling branches never see each other's rows as ancestors.
                    var newParentRows = new List<TableResult.Row>(parentRows);
                    newParentRows.Add(row);
                    AddGridNestedRow(row, parentRows); //get row label values to pass on to child rows

                    // Taken after the parent row is written. With a parent on row 5 and children
                    // on rows 6 to 8, CurrentRowIndex is 9 afterwards and rows 6 to 8 are grouped.
                    var firstChildRow = CurrentRowIndex; //save the first header row for grouping
                    AddGridNestedRows(row.Rows, newParentRows);
                    var lastChildRow = CurrentRowIndex - 1;

                    CurrentSheet.GroupByRows(firstChildRow, lastChildRow, false);
                }
            }
        }

        /// <summary>
        /// Empty hook; AddDataSheet calls it after autofit and after the gap columns are added.
        /// </summary>
        protected virtual void AddHeading()
        {
        }

        /// <summary>
        /// Each information line writes its title in column A and each of its values on its own row
        /// in column B; the title shares a row with the first value.
        /// </summary>
        protected virtual void AddQueryInformationSheet()
        {
            AddEmptySheet(Language.Query);
            SetCurrentSheet(Language.Query);

            // Reset because the data sheet left the index after its last data row.
            CurrentRowIndex = 1;

            foreach (var line in GenerateQueryInformation())
            {
                OutputValue(CurrentRowIndex, 1, line.Title);

                foreach (var value in line.Values)
                {
                    OutputValue(CurrentRowIndex, 2, value);
                    if (!string.IsNullOrWhiteSpace(line.NumberFormat))
                    {
                        CurrentSheet[CurrentRowIndex, 2].NumberFormat = line.NumberFormat;
                    }

                    CurrentRowIndex++;
                }
            }

            // Makes the titles in column A bold across all used rows.
            GetColumn(1).Style.Font.IsBold = true;

            AutoFit();
        }

        /// <summary>
        /// Used for header rows and for rows of queries that are not nested; a row with children is
        /// bold and its descendants form an expanded outline group.
        /// </summary>
        protected virtual void AddRow(TableResult.Row row)
        {
            bool rowHasChildRows = row.Rows.Any();

            if (rowHasChildRows)
            {
                var firstRowIndex = CurrentRowIndex;
                AddValues(row);
                GetCurrentRow().Style.Font.IsBold = true;
                CurrentRowIndex++;
                foreach (var childRow in row.Rows)
                {
                    AddRow(childRow);
                }

                // Since the AddRow() function starts with AddValue(row) and finishes with CurrentRowIndex++,
                // we need to group from the row after the row we started from to 1 row above the current one. 
                CurrentSheet.GroupByRows(firstRowIndex + 1, CurrentRowIndex - 1, false);
            }
            else
            {
                AddValues(row);
                CurrentRowIndex++;
            }
        }

        protected virtual void AddRows()
        {
            // The width of the header range is the number of visible, unmerged columns.
            int numberOfColumnsOnCurrentRow = VisibleColumnsExcludingMerged().Count;
            var tableHeadingsFirstRow = CurrentRowIndex;
            foreach (var headerRow in TableResult.HeaderRows)
            {
                AddRow(headerRow);
                // Each table header row is frozen along with the column headers.
                RowsToFreeze++;
            }

            if (TableResult.HeaderRows.Any())
            {
                var headerRange = CurrentSheet[tableHeadingsFirstRow, 1, CurrentRowIndex - 1, numberOfColumnsOnCurrentRow];
                headerRange.Style.Font.IsBold = true;
                // The "Share" view shows header values with two decimals.
                if (QueryXml.View.Format == "Share")
                {
                    headerRange.NumberFormat = DecimalFormatString;
                }
            }

            var dataRowsFirstRow = CurrentRowIndex;
            if (QueryXml.IsNesting())
            {
                AddGridNestedRows(TableResult.Rows, null);
            }
            else
            {
                foreach (var row in TableResult.Rows)
                {
                    new ExportRowChecker(ExportTimeoutChecker).ShouldCheckForTimeout(row);
                    AddRow(row);
                }
            }
            // Header rows are left out, so conditional formats cover only the data rows.
            ApplyDataFormatting(dataRowsFirstRow, CurrentRowIndex - 1);
        }

        protected virtual void AddText(int rowIndex, int columnIndex, string text)
        {
            // Blank text leaves the cell untouched rather than writing an empty string.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // Text goes through the HtmlDecode extension before it is written to the cell.
            text = text.HtmlDecode();
            CurrentSheet[rowIndex, columnIndex].Text = text;
        }

        protected virtual void AddValue(TableResult.Row row, IColumn column)
        {
            OutputValue(row, column);
        }

        protected virtual void ApplyStandardColumnFormatting(int columnIndex, int rowIndex, string columnFormat)
        {
            if (string.IsNullOrWhiteSpace(columnFormat))
            {
                return;
            }

            // A format that starts with a comma gets a leading '#', so ",0.00" becomes "#,0.00"; a
            // blank format leaves the cell's format unchanged.
            if (columnFormat.StartsWith(",", StringComparison.Ordinal))
            {
                columnFormat = "#" + columnFormat;
            }
            
            CurrentSheet[rowIndex, columnIndex].NumberFormat = columnFormat;
        }

        protected virtual void AutoFit()
        {
            // AutoFitColumn is 1-based while the Columns collection is 0-based, hence i - 1.
            // Widths are capped at 255, the largest column width Excel allows.
            for (int i = 1; i < CurrentSheet.Columns.Count() + 1; i++)
            {
                CurrentSheet.AutoFitColumn(i);
                var column = CurrentSheet.Columns[i - 1];
                column.ColumnWidth = Math.Min(255d, column.ColumnWidth + CELL_PADDING);
            }
            // Rows are fitted only when the options ask for it; heights are capped at 409 points,
            // Excel's largest row height.
            if (Options.AutoFitRows)
            {
                for (int i = 1; i < CurrentSheet.Rows.Count() + 1; i++)
                {
                    CurrentSheet.AutoFitRow(i);
                    var row = CurrentSheet.Rows[i - 1];
                    row.RowHeight = Math.Min(409d, row.RowHeight + CELL_PADDING);
                }
            }
        }

        /// <summary>
        /// Other locales will use different formula number formats, which (combined with other limitations of Spire) leads to formula errors. So we use en-US to ensure stability.
        /// </summary>
        protected class EN_US_FormulaCultureContext : IDisposable
        {
            private readonly CultureInfo originalCulture;
            public CultureInfo FormulaCulture { get; private set; } = CultureInfo.GetCultureInfo("en-US");

            /// <summary>
            /// Swaps the current thread's culture to en-US until Dispose; use it in a using block
            /// so the culture comes back even if an exception is thrown.
            /// </summary>
            public EN_US_FormulaCultureContext()
            {
                originalCulture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = FormulaCulture;
            }
            public static EN_US_FormulaCultureContext AsCurrent()
            {
                return new EN_US_FormulaCultureContext();
            }

            public void Dispose()
            {
                CultureInfo.CurrentCulture = originalCulture;
            }
        }
        protected virtual void CreateEmptyWorkbook()
        {
            // Clear removes the sheets a new workbook starts with, so the Data sheet added next is
            // the first one.
            Workbook = new Workbook { Version = ExcelVersion.Version2013 };
            Workbook.Worksheets.Clear();
        }

        protected virtual List<QueryInformationPoint> GenerateQueryInformation()
        {
            return new QueryInformationGenerator(QueryXml, DatabaseMetadata, DatabaseID, MasterContext).Generate();
        }

        /// <summary>
        /// The range from row 1 to the sheet's last row in one column.
        /// </summary>
        protected virtual CellRange GetColumn(int keyColumnIndex)
        {
            return CurrentSheet[1, keyColumnIndex, CurrentSheet.LastRow, keyColumnIndex];
        }

        /// <summary>
        /// Level 0 rows and layouts with a single level use the first column list; any other level
        /// is looked up by its number, so it must be a key of ColumnsByLevel.
        /// </summary>
        protected IList<IColumn> GetColumnsForRow(TableResult.Row currentRow)
        {
            if (currentRow.Level != 0 && ColumnsByLevel.Keys.Count != 1)
            {
                return ColumnsByLevel[currentRow.Level];
            }

            return ColumnsByLevel.Values.First();
        }

        protected virtual CellRange GetCurrentRow()
        {
            // Spans column 1 to the number of visible, unmerged columns on the row being written.
            return CurrentSheet[CurrentRowIndex, 1, CurrentRowIndex, VisibleColumnsExcludingMerged().Count];
        }

        /// <summary>
        /// List order sets the palette slots: Blue 24, Green 25, Grey 26, Red 27. The list must
        /// hold no duplicate colours, because SetUpCustomColors adds each one as a dictionary key.
        /// </summary>
        protected virtual List<Color> GetCustomColors()
        {
            return new List<Color>
            {
                StandardColours.Blue.ColorValue,
                StandardColours.Green.ColorValue,
                StandardColours.Grey.ColorValue,
                StandardColours.Red.ColorValue,
            };
        }

        protected virtual void MergeCells(int startRow, int startColumn, int endRow, int endColumn)
        {
            // When the start cell is already merged, the merge starts from that area's first
            // column, so the existing merge is widened instead of overlapped.
            var from = CurrentSheet[startRow, startColumn];
            if (from.MergeArea != null)
            {
                startColumn = from.MergeArea.FirstColumn();
                startRow = from.MergeArea.FirstRow();
            }

            // The merged range lies on endRow only; callers pass the same row as start and end.
            CurrentSheet[endRow, startColumn, endRow, endColumn].Merge();
        }

        protected virtual void OutputNoResults()
        {
            AddText(1, 1, Language.NoResults);
        }

        /// <summary>
        /// Chosen when the argument's static type is string; the text is written through Value.
        /// </summary>
        protected virtual void OutputValue(int rowIndex, int columnIndex, string value)
        {
            CurrentSheet[rowIndex, columnIndex].Value = value;
        }

        /// <summary>
        /// Chosen for arguments typed as object, even ones holding strings; the typed value is
        /// written through Value2.
        /// </summary>
        protected virtual void OutputValue(int rowIndex, int columnIndex, object value)
        {
            CurrentSheet[rowIndex, columnIndex].Value2 = value;
        }

        protected void OutputValue(TableResult.Row row, IColumn column)
        {
            var rowIndex = CurrentRowIndex;
            // The sheet column is the column's position in the list for this row's level, plus
            // one.
            var columnIndex = GetColumnsForRow(row).IndexOf(column) + 1;

            // The raw value is used first; the display value from Values is used when the raw
            // value is null or DBNull.
            object value = row.RawValues.ValueOrDefault(column.ID);

            if (value == null || value == DBNull.Value)
            {
                value = row.Values.ValueOrDefault(column.ID);
            }

            switch (column.DataType)
            {
                // Writes the language's True or False text; if the value cannot be converted, the
                // original value is written.
                case "Boolean":
                    try
                    {
                        if (value != null && value != DBNull.Value)
                        {
                            value = Convert.ToBoolean(value) ? Language.True : Language.False;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        OutputValue(rowIndex, columnIndex, value);
                    }
                    
                    break;
                // Other values are stored as dates; if the conversion throws, the original value
                // is written instead.
                case "Date":
                    try
                    {
                        if (value is string && string.IsNullOrWhiteSpace(value as string))
                        {
                            //this is specifically to avoid " could not be converted to type System.DateTime" exceptions
                            OutputValue(rowIndex, columnIndex, value);
                        }
                        else
                        {
                            CurrentSheet[rowIndex, columnIndex].DateTimeValue = Convert.ToDateTime(value);
                        }
                    }
                    catch (Exception)
                    {
                        OutputValue(rowIndex, columnIndex, value);
                    }

                    break;
                case "Text":
                    // For company queries the first column takes the display value from Values
                    // instead of the raw value.
                    if (QueryXml.IsCompany() && columnIndex == 1)
                    {
                        var companyName = row.Values.ValueOrDefault(column.ID);//not raw value as it may be a link guid
                        AddText(rowIndex, columnIndex, companyName);
                    }
                    else
                    {
                        AddText(rowIndex, columnIndex, value as string);
                    }
                    break;
                case "Paragraph":
                    // Paragraph text is shortened and reformatted only when the options ask for
                    // it.
                    AddText(rowIndex, columnIndex, Options.TruncateParagraphPropertyValues ? Property.TruncateAndFormatParagraphProperty(value as string) : value as string);
                    break;
                default:
                    // Numbers and any other data types are written as typed values.
                    var plainDecimal = value;
                    //decimals output literally as X.0000000000000000 in the cell value2. https://stackoverflow.com/q/7983233/1294771
                    if (plainDecimal is decimal)
                    {
                        plainDecimal = Convert.ToDouble((decimal)plainDecimal);
                    }

                    OutputValue(rowIndex, columnIndex, plainDecimal);
                    break;
            }

            // The column's number format is applied to each cell after its value is written.
            ApplyStandardColumnFormatting(columnIndex, rowIndex, column.Format);
        }

        protected virtual void RemoveColumnGroupRowIfNotNeeded()
        {
            // Row 1 is kept only for queries that are not nested and have at least one grouped
            // column.
            if (!QueryXml.IsNesting() && HasColumnGroups())
            {
                return;
            }
            // Deleting the row removes its merges too, so the next row index moves up by one and
            // the merged flag is cleared.
            CurrentSheet.DeleteRow(1);
            CurrentRowIndex--;
            HasMergedGroupHeaderCells = false;
        }

        protected virtual void SetCurrentSheet(string name)
        {
            // Applies the same 31-character cut as AddEmptySheet so the lookup finds the sheet
            // that was created.
            name = SetWorksheetName(name);

            CurrentSheet = Workbook.Worksheets[name];
        }

        protected virtual void SetUpCustomColors()
        {
            var customColors = GetCustomColors();

            // Palette slots from 24 onward are replaced and recorded in CustomColors; a second
            // call would add duplicate keys and throw.
            var colorIndex = 24;
            foreach (var customColor in customColors)
            {
                Workbook.ChangePaletteColor(customColor, colorIndex);
                CustomColors.Add(customColor, colorIndex);
                colorIndex++;
            }
        }

        protected void SpirePDF()
        {
            Spire.Pdf.FileFormat pdfFormat = Spire.Pdf.FileFormat.PDF;
            var pdfFormatName = pdfFormat.ToString();
        }

        protected IList<TableResult.Column> VisibleColumnsExcludingMerged()
        {
            // Sheet column positions come from this list: a column that is not hidden and not
            // merged into another takes the next column.
            return VisibleColumns().Where(c => c.MergedWith == null).ToList();
        }

        protected int[] GetNumericColumnIndices()
        {
            // 1-based sheet positions of the number columns; for [Text, Number, Date, Number] the
            // result is [2, 4].
            var numericIndices = VisibleColumnsExcludingMerged()
                .Select((column, i) => column.DataType == "Number" ? i + 1 : -1)
                .Where(i => i != -1)
                .ToArray();
            return numericIndices;
        }

        private static string SetWorksheetName(string name)
        {
            // Excel limits sheet names to 31 characters, so a 40-character name keeps its first
            // 31.
            if (name != null && name.Length > 31)
            {
                name = name.Substring(0, 31); //maximum worksheet name length
            }

            return name;
        }

        /// <summary>
        /// Scans row 1 from left to right and inserts a narrow empty column before each merged
        /// group header that does not start in column A, then jumps past that merged block.
        /// LastColumn is read again on each pass because every insertion widens the sheet.
        /// </summary>
        private void AddColumnGroupGapColumns()
        {
            if (!HasColumnGroups())
            {
                return;
            }
            if (!HasMergedGroupHeaderCells)
            {
                return;
            }

            int i = 1;
            while (i <= CurrentSheet.LastColumn)
            {
                var cell = CurrentSheet[1, i];
                if (!cell.HasMerged)
                {
                    i += 1;
                    continue;
                }

                var range = cell.MergeArea;
                if (i != 1)
                {
                    CurrentSheet.InsertColumn(i);
                    // The Columns collection is 0-based, so i - 1 is the column just inserted.
                    CurrentSheet.Columns[i - 1].ColumnWidth = 5;
                    i = range.LastColumn + 2;
                }
                else
                {
                    i = range.LastColumn + 1;
                }
            }
        }

        private void AddValues(TableResult.Row row)
        {
            // Writes every column for this row's level and then greys the row if it is a summary
            // row.
            foreach (var column in GetColumnsForRow(row))
            {
                AddValue(row, column);
            }

            if (row.IsSummary)
            {
                GetCurrentRow().Style.Color = StandardColours.Grey.ColorValue;
            }
        }

        private void ApplyFreezePane()
        {
            // Nested queries always freeze the header rows. If the view also freezes category
            // columns, every column up to the last property column is frozen; with property
            // columns at positions 0 and 1, FreezeColumns becomes 2.
            if (QueryXml.IsNesting())
            {
                Options.FreezeColumnHeaders = true;
                if (QueryXml.View.FreezeCategoryColumns)
                {
                    if (TableResult.Columns.Any(c => c.IsProperty))
                    {
                        Options.FreezeColumns = TableResult.Columns.IndexOf(TableResult.Columns.Last(c => c.IsProperty)) + 1;
                    }
                }
            }

            // With two header rows and one frozen column the call is FreezePanes(3, 2), so B3 is
            // the first cell that scrolls. Nothing is frozen when both counts are 0.
            var rowsToFreeze = Options.FreezeColumnHeaders ? RowsToFreeze : 0;
            if (rowsToFreeze != 0 || Options.FreezeColumns != 0)
            {
                CurrentSheet.FreezePanes(rowsToFreeze + 1, Options.FreezeColumns + 1); //add one - rows and columns are indexed from 1
            }
        }

        private bool HasColumnGroups()
        {
            // Looks at every column, hidden ones included.
            return TableResult.Columns.Any(c => !string.IsNullOrWhiteSpace(c.Group));
        }

        private List<TableResult.Column> VisibleColumns()
        {
            return TableResult.Columns.Where(c => !c.IsHidden).ToList();
        }

        private int WorksheetColumnIndexForTableResultColumn(TableResult.Column tableResultColumn)
        {
            return VisibleColumnsExcludingMerged().ToList().IndexOf(tableResultColumn) + 1;
        }

        private void ApplyDataFormatting(int firstDataRowIndex, int lastDataRowIndex)
        {
            // Runs only when there is at least one data row.
            if (lastDataRowIndex >= firstDataRowIndex)
            {
                //Don't apply to the headings
                AddZeroRowFormatting(firstDataRowIndex, lastDataRowIndex);
                AddNumericColumnFormatting(firstDataRowIndex, lastDataRowIndex);
            }
        }

        private void AddZeroRowFormatting(int firstDataRowIndex, int lastDataRowIndex)
        {
            // The range covers every data row across the visible, unmerged columns.
            var allDataRange = CurrentSheet[firstDataRowIndex, 1, lastDataRowIndex, VisibleColumnsExcludingMerged().Count];

            if (!Options.TableStyle)
            {
                var zeroRowConditionalFormat = allDataRange.ConditionalFormats.AddCondition();
                // Absolute columns with a relative row, so each row tests its own cells; for data
                // rows 3 to 10 over 5 columns the text is "$A3:$E3". Rows whose minimum and
                // maximum are both 0 get a green fill.
                var visibleColumnsRange = string.Format("$A{0}:${1}{2}",
                    firstDataRowIndex,
                    GetColumnInitialFromNumber.ForColumnNumber(allDataRange.LastColumn),
                    firstDataRowIndex);
                zeroRowConditionalFormat.FormatType = ConditionalFormatType.Formula;
                using (EN_US_FormulaCultureContext.AsCurrent()) //if the language is not English, the condition can error as english keywords are always used even if culture would be non-English
                {
                    zeroRowConditionalFormat.FirstFormula = "=AND(MIN(" + visibleColumnsRange + ")=0, MAX(" + visibleColumnsRange + ")=0)";
                }

                zeroRowConditionalFormat.BackColor = StandardColours.Green.ColorValue;
            }
        }

        private void AddNumericColumnFormatting(int firstDataRowIndex, int lastDataRowIndex)
        {
            // Every number column gets red text for negative values; unless table styling is on,
            // it also gets a blue fill for cells that equal 0.
            var numericFormattingColumnIndices = GetNumericColumnIndices();
            if (numericFormattingColumnIndices.Length < 1)
            {
                return;
            }

            var formattingRanges = numericFormattingColumnIndices
                .Select(index => CurrentSheet[firstDataRowIndex, index, lastDataRowIndex, index])
                .ToArray();

            formattingRanges
                .ForEach(range =>
                {
                    var redTextConditionalFormat = range.ConditionalFormats.AddCondition();
                    redTextConditionalFormat.FormatType = ConditionalFormatType.CellValue;
                    redTextConditionalFormat.FirstFormula = "0";
                    redTextConditionalFormat.Operator = ComparisonOperatorType.Less;
                    redTextConditionalFormat.FontColor = StandardColours.Red.ColorValue;
                });

            if (!Options.TableStyle)
            {
                formattingRanges
                    .ForEach(range =>
                    {
                        // Absolute column with a relative row, such as "$B3" for B3:B10. LEN>0
                        // keeps blank cells, which also compare equal to 0, from turning blue.
                        var currentCellReference = string.Format("${0}{1}", GetColumnInitialFromNumber.ForColumnNumber(range.Column), range.Row);
                        var blueConditionalFormat = range.ConditionalFormats.AddCondition();
                        blueConditionalFormat.FormatType = ConditionalFormatType.Formula;
                        using (EN_US_FormulaCultureContext.AsCurrent())
                        {
                            blueConditionalFormat.FirstFormula = "=AND(" + currentCellReference + "=0, LEN(" + currentCellReference + ")>0)";
                        }

                        blueConditionalFormat.BackColor = StandardColours.Blue.ColorValue;
                    });
            }
        }
    }
}
