/*
 * Exposes one worksheet of a workbook as a tabular item: rows are read through ExcelReader, while
 * the sheet name and the runtime type of each column come from a lazily built WorksheetMetadata
 * that is rebuilt whenever HasHeaderRow no longer matches the value it was built with.
 * GetHeaderRow is simply the first row from GetFirstRows, and GetColumnDefaultTypes yields one "U"
 * per header cell. The inherited GetAutomaticColumns combines the two, and this class then
 * overrides column types from the sampled cell types. Validate checks the file, the sheet index,
 * the column count and the header row in that order, reporting the first failure as text.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.DataItems.Preview;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Shared.Logging;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class SheetDataItem : TabularDataItem
    {
        /// <summary>
        /// With no workbook path set, the lazy metadata later builds without reading any file,
        /// giving an empty sheet name and no column types.
        /// </summary>
        public SheetDataItem()
        {
            InitializeLazyWorksheetMetadata();
        }

        /// <summary>
        /// Chaining to this() creates the Lazy before these properties are assigned; this works
        /// because the loader runs only on first access, so it sees the path, sheet number and
        /// header flag set here.
        /// </summary>
        public SheetDataItem(string workbookPath, int sheetNumber, bool hasHeaderRow, string parentName)
            : this()
        {
            HasHeaderRow = hasHeaderRow;
            ParentName = parentName;
            WorkbookPath = workbookPath;
            SheetNumber = sheetNumber;
        }

        public bool IsDesignerUpload { get; set; }
        public bool IsFromDirectory { get; set; }
        public string ParentName { get; set; }
        /// <summary>
        /// The first read of SheetName opens the workbook to build the metadata, so even logging or
        /// naming an item can cause file access.
        /// </summary>
        public string SheetName => WorksheetMetadata.SheetName;
        public int SheetNumber { get; set; }
        public override string Title => SheetName;
        public string WorkbookPath { get; }
        private Lazy<WorksheetMetadata> LazyWorksheetMetadata { get; set; }

        /// <summary>
        /// Reading Value before the comparison means a changed header flag costs two loads: one
        /// built with the old flag, then a fresh one. Only HasHeaderRow is compared, so a change to
        /// SheetNumber alone keeps the cached metadata.
        /// </summary>
        private WorksheetMetadata WorksheetMetadata
        {
            get
            {
                if (LazyWorksheetMetadata.Value.HasHeaderRow != HasHeaderRow)
                {
                    InitializeLazyWorksheetMetadata();
                }
                return LazyWorksheetMetadata.Value;
            }
        }

        /// <summary>
        /// Null becomes an empty string. When floatsAsDecimal is set, doubles and floats keep up to
        /// six decimals and drop trailing zeros, so 1.23456789 gives "1.234568" and 2.0 gives "2".
        /// Every other value uses its own ToString.
        /// </summary>
        public static string ValueToString(object obj, bool floatsAsDecimal)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            if (floatsAsDecimal)
            {
                if (obj is double)
                {
                    return ((double)obj).ToString("0.######");
                }

                if (obj is float)
                {
                    return ((float)obj).ToString("0.######");
                }
            }

            return obj.ToString();
        }

        public override List<Column> GetAutomaticColumns(ILogger logger, IParametersProvider parametersProvider)
        {
            // Without an explicit choice, double cells are typed as six-decimal numbers.
            return GetAutomaticColumns(logger, parametersProvider, SpreadsheetNumberColumnHandling.Decimal);
        }

        public List<Column> GetAutomaticColumns(ILogger logger, IParametersProvider parametersProvider, SpreadsheetNumberColumnHandling spreadsheetNumberColumnHandling)
        {
            // The base builds columns from the header row and returns null when there is no
            // header, which is passed straight through here.
            var result = base.GetAutomaticColumns(logger, parametersProvider);
            if (result == null)
            {
                return null;
            }
            // These types come from the first data row; an empty cell gives a null type, which
            // matches no branch below and keeps the column's existing type.
            var worksheetColumnTypes = WorksheetMetadata.ColumnTypes;
            foreach (var column in result)
            {
                var index = result.IndexOf(column);
                // Positions line up with the sheet's columns, so the metadata list must be at
                // least as long as the column list or this lookup throws.
                var columnType = worksheetColumnTypes[index];
                if (columnType == typeof(DateTime))
                {
                    result[index].Type = "D2CSZ";
                }
                if (columnType == typeof(int))
                {
                    result[index].Type = "N0";
                }
                if (columnType == typeof(double))
                {
                    // A double cell becomes "N6", "U" or "F" depending on the handling; for
                    // example, under Text handling a numeric column is treated as plain text.
                    switch (spreadsheetNumberColumnHandling)
                    {
                        case SpreadsheetNumberColumnHandling.Decimal:
                            result[index].Type = "N6";
                            break;
                        case SpreadsheetNumberColumnHandling.Text:
                            result[index].Type = "U";
                            break;
                        case SpreadsheetNumberColumnHandling.Float:
                            result[index].Type = "F";
                            break;
                    }
                }
            }
            return result;
        }

        public override ClientMetadataDto GetClientMetadata(IParametersProvider parametersProvider)
        {
            // The file extension is taken from the workbook path, so a workbook named "book.xlsx"
            // reports ".xlsx".
            return new ClientMetadataDto
            {
                Type = "SyncClient_Spreadsheet",
                FileExtension = Path.GetExtension(WorkbookPath),
                IsDesignerUpload = IsDesignerUpload,
                IsFromDirectory = IsFromDirectory,
                ParentName = ParentName
            };
        }

        public override List<string> GetColumnDefaultTypes(ILogger logger, IParametersProvider parametersProvider)
        {
            // A missing header row yields an empty list rather than null.
            return Enumerable.Repeat("U", GetHeaderRow(logger, parametersProvider)?.Count ?? 0).ToList();
        }

        public override List<List<string>> GetFirstRows(int numRows, ILogger logger, IParametersProvider parametersProvider)
        {
            // The item name is left out of the message only when both the parent and sheet names
            // are null.
            var name = ParentName == null && SheetName == null
                ? "Getting first rows for item."
                : $"Getting first rows for item '{GetOutputName(parametersProvider)}'.";
            logger.Debug(name);
            try
            {
                var result = new List<List<string>>();
                // Values are converted to strings inside the culture scope, so number and date
                // text follows that culture and not the machine's culture.
                using (CultureContext.AsDorlavexStandardCulture())
                using (var reader = new ExcelReader(WorkbookPath))
                {
                    // The rows enumerated here still include the header row when HasHeaderRow is
                    // set; the caller decides whether the first row is a header.
                    reader.LoadSheet(SheetNumber, hasHeaderRow: HasHeaderRow);
                    foreach (var row in reader.Take(numRows))
                    {
                        result.Add(row.Select(value => ValueToString(value, false)).ToList());
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any read failure is wrapped with the count and path. For example, numRows 1
                // reads "first 1 row" and numRows 5 reads "first 5 rows".
                throw new Exception($"Error reading first {numRows} row{(numRows == 1 ? "" : "s")} from spreadsheet '{WorkbookPath}'", ex);
            }
        }

        public override List<string> GetHeaderRow(ILogger logger, IParametersProvider parametersProvider)
        {
            return GetFirstRows(1, logger, parametersProvider).FirstOrDefault();
        }

        public override string GetOutputName(IParametersProvider parametersProvider)
        {
            // A parent "Sales" and sheet "Q1" give "Sales_Q1" after parameter substitution.
            // Characters that are not valid in file names and apostrophes are then removed. A null
            // parent contributes nothing, leaving "_Q1".
            return ApplyParameters(parametersProvider, ParentName + "_" + SheetName).WithoutInvalidFileNameChars().Replace("'", "");
        }

        public override (bool, string) Validate(IParametersProvider parametersProvider)
        {
            if (!File.Exists(WorkbookPath))
            {
                return (false, $"File '{WorkbookPath}' not found.");
            }

            // An IOException (for example, a locked file) is reported differently from any other
            // failure, which is treated as the file not being a readable spreadsheet.
            ExcelReader reader;
            try
            {
                reader = new ExcelReader(WorkbookPath);
            }
            catch (IOException)
            {
                return (false, $"Unable to open file '{WorkbookPath}'.");
            }
            catch (Exception)
            {
                return (false, $"Unable to open file '{WorkbookPath}' as an Excel spreadsheet.");
            }

            // The reader is disposed on every return path once it has opened.
            using (reader)
            {
                // SheetNumber is zero-based, so asking for sheet 3 of a three-sheet workbook
                // reports that it does not contain 4 worksheets.
                if (SheetNumber >= reader.SheetCount)
                {
                    return (false, $"File '{WorkbookPath}' does not contain {SheetNumber + 1} worksheets.");
                }

                reader.LoadSheet(SheetNumber, HasHeaderRow);
                if (reader.CurrentSheetColumnCount == 0)
                {
                    return (false, $"Worksheet {SheetNumber} of file '{WorkbookPath}' has no columns.");
                }

                if (HasHeaderRow)
                {
                    var header = reader.FirstOrDefault();
                    // A header counts as missing when the sheet has no rows, or when every cell is
                    // null or renders as an empty string.
                    if (header == null || header.All(c => c == null || string.IsNullOrEmpty(c.ToString())))
                    {
                        return (false, $"Worksheet {SheetNumber} of file '{WorkbookPath}' has no header row.");
                    }
                }

                return (true, null);
            }
        }

        internal override ItemDto AsDorlavexSyncModelsItem(IParametersProvider parametersProvider)
        {
            var result = base.AsDorlavexSyncModelsItem(parametersProvider);
            // A blank sheet name, such as the empty default when no path was read, is flagged so
            // the receiver knows the name could not be discovered.
            result.NameDiscoveryFailed = string.IsNullOrWhiteSpace(SheetName);
            return result;
        }

        private void InitializeLazyWorksheetMetadata()
        {
            // Replacing the Lazy discards any metadata already loaded; the next access reads the
            // workbook again.
            LazyWorksheetMetadata = new Lazy<WorksheetMetadata>(LoadWorksheetMetadata);
        }

        private WorksheetMetadata LoadWorksheetMetadata()
        {
            return new WorksheetMetadata(WorkbookPath, SheetNumber, HasHeaderRow);
        }
    }
}
