/*
 * Represents a directory whose files become child data items. UpdateChildren runs three steps in
 * order. First it drops children that fail validation, no longer exist, lie outside the
 * parameter-resolved directory or have an unsupported extension. Next it scans the directory and
 * its subdirectories for prefixed files not already present, making a spreadsheet item for
 * Excel-readable files and a file item otherwise. Last it copies the directory's delimiter,
 * quoting and header settings onto the children, clearing a child's hashes whenever a copied
 * setting differs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.Client.DataItems;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Extensions;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public class DirectoryDataItem : DataItemCollection
    {
        public DirectoryDataItem()
        {
        }

        public DirectoryDataItem(string path) : this()
        {
            Path = path;
        }

        public string Delimeter { get; set; }
        public bool IgnoreQuotes { get; set; }
        public string Path { get; set; }
        public override string Title => Path;
        public bool AutodetectDelimiter { get; set; } = true;
        public bool FilesHaveHeaderRows { get; set; } = true;

        public string GetPathUsingParameters(IParametersProvider parametersProvider) => parametersProvider.ApplyParameters(Path, false);

        public override void UpdateChildren(ILogger logger, IParametersProvider parametersProvider)
        {
            RemoveInvalidDataItems(parametersProvider);
            CreateDataItems(logger, parametersProvider);
            SetPropertiesOnChildren();
            // This only logs a warning; an empty directory keeps the item, just with no children.
            if (!Children.Any())
            {
                logger.Warn($"Directory data source '{Name}' does not contain any valid files.");
            }
        }

        /// <summary>
        /// The extension is lowercased before lookup, so .CSV and .csv match; a file with no
        /// extension is looked up as an empty string.
        /// </summary>
        private static bool FileExtensionIsSupported(string filePath) => Dorlavex.Constants.Sync.Constants.SupportedFileTypeExtensions.Contains(System.IO.Path.GetExtension(filePath).ToLower());
        private static bool FileExtensionIsSupported(DataItem dataItem) => FileExtensionIsSupported(GetDataItemFilePath(dataItem));
        private static bool FileExtensionIsSupported(FileInfo file) => FileExtensionIsSupported(file.FullName);

        private static bool FilePathExists(DataItem dataItem) => File.Exists(GetDataItemFilePath(dataItem));

        /// <summary>
        /// Reads a Path property by reflection and yields null for a child that has none.
        /// </summary>
        private static string GetDataItemFilePath(DataItem dataItem) => dataItem.GetType().GetProperty("Path")?.GetValue(dataItem) as string;

        private DataItem CreateDataItem(string filePath)
        {
            DataItem dataItem;

            // Files the Excel reader can open become spreadsheet items; all others are treated as
            // delimited text using the directory's delimiter settings.
            if (!ExcelReader.CanBeOpenedByExcelReader(filePath))
            {
                // A blank directory Delimeter leaves the child's Delimiter unset; IsFromDirectory
                // makes the child use this absolute path without parameter substitution.
                dataItem = new FileDataItem(filePath, AutodetectDelimiter, Delimeter, true) {IsFromDirectory = true};
            }
            else
            {
                dataItem = new SpreadsheetDataItem(filePath) {IsFromDirectory = true};
            }

            // Each created child takes the directory's Name.
            dataItem.Name = Name;

            return dataItem;
        }

        private void CreateDataItems(ILogger logger, IParametersProvider parametersProvider)
        {
            var childPaths = GetChildPaths();
            var directoryInfo = new DirectoryInfo(GetPathUsingParameters(parametersProvider));
            // Recursive search for file names that start with the branding prefix.
            var files = directoryInfo.GetFiles(DataItems.Branding.DataItemFileOrTablePrefix + "*", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                try
                {
                    // Both sides go through the same trailing-slash and lowercase normalization,
                    // so a file already held as a child is skipped whatever its letter case.
                    if (childPaths.Contains(file.FullName.AsPathWithTrailingSlash().ToLower())) continue;
                    if (!FileExtensionIsSupported(file))
                    {
                        logger.Warn($"{file.FullName} skipped. '{file.Extension}' is not a supported file extension for directory items.");
                        continue;
                    }
                    var dataItem = CreateDataItem(file.FullName);
                    // Invalid files, such as empty ones for file items, are logged and skipped
                    // instead of failing the scan.
                    var (isValid, errorMessage) = dataItem.Validate(parametersProvider);
                    if (isValid)
                    {
                        AddChild(dataItem);
                    }
                    else
                    {
                        logger.Warn($"File \'{file}\' from directory \'{Title}\' is invalid: {errorMessage}");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the whole scan, wrapped with the file name; children
                    // added earlier in the loop stay.
                    throw new Exception($"Error occurred creating data item for {typeof(DirectoryDataItem)} from file {file}", ex);
                }
            }
        }

        /// <summary>
        /// Compares against the parameterised Path, the one children are created under.
        /// </summary>
        private bool FilePathContainsDirectoryPath(DataItem dataItem, IParametersProvider parametersProvider) => GetDataItemFilePath(dataItem).ToLower().StartsWith(GetPathUsingParameters(parametersProvider).AsPathWithTrailingSlash().ToLower(), StringComparison.Ordinal);

        /// <summary>
        /// Children without a Path property are left out of the list.
        /// </summary>
        private List<string> GetChildPaths()
        {
            var paths = new List<string>();
            foreach (var dataItem in Children)
            {
                var property = dataItem.GetType().GetProperty(nameof(Path));
                if (property == null) continue;
                var path = property.GetValue(dataItem, null) as string;
                paths.Add(path.AsPathWithTrailingSlash().ToLower());
            }
            return paths;
        }


        private void RemoveInvalidDataItems(IParametersProvider parametersProvider)
        {
            // Iterates over a copy so that removing from Children does not break the enumeration.
            foreach (var dataItem in Children.ToList())
            {
                // The non-short-circuit & runs all four checks on every child.
                var isValid = dataItem.Validate(parametersProvider).isValid & FilePathExists(dataItem) & FilePathContainsDirectoryPath(dataItem, parametersProvider) & FileExtensionIsSupported(dataItem);
                if (!isValid)
                {
                    Children.Remove(dataItem);
                }
            }
        }

        private void SetPropertiesOnChildren()
        {
            foreach (var dataItem in Children.OfType<IDelimitedDataFile>())
            {
                // Only children with a changed setting are rewritten and have their hashes
                // cleared; unchanged children keep theirs.
                if (dataItem.AutodetectDelimiter != AutodetectDelimiter || dataItem.Delimiter != Delimeter || dataItem.IgnoreQuotes != IgnoreQuotes)
                {
                    dataItem.AutodetectDelimiter = AutodetectDelimiter;
                    dataItem.Delimiter = Delimeter;
                    dataItem.IgnoreQuotes = IgnoreQuotes;
                    (dataItem as IMd5Clearable)?.ClearMD5s();
                }
            }

            foreach (var dataItem in Children.OfType<IHasHasHeaderRow>())
            {
                if (dataItem.HasHeaderRow != FilesHaveHeaderRows)
                {
                    dataItem.HasHeaderRow = FilesHaveHeaderRows;
                    (dataItem as IMd5Clearable)?.ClearMD5s();
                }
            }

            // Set on every child, so file children loaded from XML also use their stored paths
            // without parameter substitution.
            foreach (var dataItem in Children.OfType<IHasIsFromDirectory>())
            {
                dataItem.IsFromDirectory = true;
            }
        }
    }
}
