/*
 * Stands for a whole workbook file and expands it into one SheetDataItem child per worksheet that
 * passes validation. The stored Path may hold parameters, which are resolved through the provider
 * each time it is used. UpdateChildren rebuilds the child list from scratch, carrying each earlier
 * child's MD5Hash over by sheet number. Sheets that fail validation are logged as warnings instead
 * of being added. Validate here checks only that the file exists and is not empty.
 */
using Dorlavex.Sync.Client.DataItems;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.Client.ParametersProvider;
using System;
using System.IO;
using System.Linq;
using Shared.Logging;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class SpreadsheetDataItem : DataItemCollection, IHasHasHeaderRow, IHasIsFromDirectory
    {
        public SpreadsheetDataItem()
        {
        }

        public SpreadsheetDataItem(string path)
            : this()
        {
            Path = path;
        }

        public bool HasHeaderRow { get; set; }
        public bool IsDesignerUpload { get; set; }
        public bool IsFromDirectory { get; set; }
        public string Path { get; set; }
        public override string Title => Path;

        public string GetPathUsingParameters(IParametersProvider parametersProvider)
        {
            return parametersProvider.ApplyParameters(Path, false);
        }

        public override void UpdateChildren(ILogger logger, IParametersProvider parametersProvider)
        {
            // A null logger is replaced so the warnings below never need a null check.
            logger = logger ?? new NullLogger();
            var filePath = GetPathUsingParameters(parametersProvider);
            // Only the constructor is wrapped here; it does not read the sheet, because the
            // metadata loads lazily.
            SheetDataItem CreateSheetDataItem(int sheetNumber)
            {
                try
                {
                    return new SheetDataItem(filePath, sheetNumber, HasHeaderRow, Name)
                    {
                        IsDesignerUpload = IsDesignerUpload,
                        IsFromDirectory = IsFromDirectory
                    };
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error creating new data item for sheet {sheetNumber} of '{filePath}'.", ex);
                }
            }

            using (var workbookReader = new ExcelReader(filePath))
            {
                // The old children are copied before clearing so their hashes can still be looked
                // up by sheet number.
                var existingChildren = Children.ToList();
                Children.Clear();
                foreach (var sheetNumber in Enumerable.Range(0, workbookReader.SheetCount))
                {
                    var child = CreateSheetDataItem(sheetNumber);
                    // Matching is by sheet position, not name, so a renamed sheet keeps its
                    // earlier hash; a sheet with no earlier child gets null.
                    child.MD5Hash = existingChildren.FirstOrDefault(di => (di as SheetDataItem)?.SheetNumber == child.SheetNumber)?.MD5Hash;
                    var (result, reason) = child.Validate(parametersProvider);
                    if (result)
                    {
                        AddChild(child);
                    }
                    else
                    {
                        // Reading SheetName here loads the sheet's metadata from the workbook.
                        logger.Warn($"Sheet '{child.SheetName}' from file '{filePath}' is invalid: {reason}");
                    }
                }
            }
        }

        public override (bool, string) Validate(IParametersProvider parametersProvider)
        {
            // The path is resolved again for each check and message, so each one uses the
            // provider's current values.
            if (!File.Exists(GetPathUsingParameters(parametersProvider)))
            {
                return (false, $"File '{GetPathUsingParameters(parametersProvider)}' not found.");
            }

            if (new FileInfo(GetPathUsingParameters(parametersProvider)).Length == 0)
            {
                return (false, $"File '{GetPathUsingParameters(parametersProvider)}' is empty.");
            }
            return (true, null);
        }
    }
}
