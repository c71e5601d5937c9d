/*
 * Loads and saves DataSource objects as XML .sync files through IFileSystem, retrying file reads
 * and writes that fail with IOException, and records the last used path in the current user's
 * registry. Load returns null on any failure, so each save method first reloads the file and then
 * merges into it or from it before writing. An existing file is overwritten through a temporary
 * file and File.Replace, which keeps the previous content as a .backup file.
 */
namespace Dorlavex.Sync.Client
{
    using System;
    using System.IO;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Xml;
    using Microsoft.Win32;
    using SyncApi;

    public class DataSourceFileIO : IDataSourceFileIO
    {
        private const int FileIORetryAttempts = 20;
        private static readonly TimeSpan FileIORetryWait = TimeSpan.FromMilliseconds(50);

        public DataSourceFileIO() : this(new FileSystem()) {}

        public DataSourceFileIO(IFileSystem fileSystem)
        {
            FileSystem = fileSystem;

            // Set up with IOException as the handled type, 20 attempts and a fixed 50 ms wait, so
            // retries add up to about one second of waiting; the retry callback is empty.
            FileIORetryPolicy = new RetryPolicy()
                .Handle(typeof(IOException))
                .WaitAndRetry(
                    FileIORetryAttempts,
                    _ => FileIORetryWait,
                    (exception, timeSpan, retryCount) => { });
        }

        private RetryPolicy FileIORetryPolicy { get; }
        private IFileSystem FileSystem { get; }

        /// <summary>
        /// Reads the default value of HKCU SOFTWARE\Classes\DorlavexSyncFile\LastUsed; a missing
        /// key or any other error gives null.
        /// </summary>
        public string GetLastUsedFilePath()
        {
            try
            {
                using (var hklm = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\", true))
                {
                    return hklm.OpenSubKey(@"DorlavexSyncFile\LastUsed", true).GetValue("").ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for a missing file and for any read or parse failure, so callers can't tell
        /// those cases apart.
        /// </summary>
        public IDataSource LoadFromXmlFile(string filePath)
        {
            try
            {
                if (!FileSystem.File.Exists(filePath))
                {
                    return null;
                }

                var contents = FileIOWithRetry(() => FileSystem.File.ReadAllText(filePath));

                var serializer = new System.Xml.Serialization.XmlSerializer(
                    typeof(DataSource),
                    DataSource.DataItemTypes);

                // The text already read is turned back into UTF-16 bytes for XmlReader;
                // CheckCharacters = false lets characters that are invalid in XML through instead
                // of failing the parse.
                using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(contents)))
                {
                    var xmlReader = XmlReader.Create(ms, new XmlReaderSettings { CheckCharacters = false });
                    var source = (DataSource)serializer.Deserialize(xmlReader);
                    // FilePath is not read from the XML; it is set to the path the file was loaded
                    // from.
                    source.FilePath = filePath;

                    // A successful load also records this file as the last used one.
                    SetLastUsedFilePath(filePath);
                    // Passes each unencrypted parameter's value back through its own Value setter.
                    foreach (var parameter in source.Parameters.Where(p => !p.IsEncrypted).ToList())
                    {
                        parameter.Value = parameter.Value;
                    }

                    return source;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes only this one item into the file's saved copy, leaving other unsaved in-memory
        /// changes out; it does nothing if the file can't be loaded or holds no item with that
        /// Guid.
        /// </summary>
        public void SaveItem(DataItem inMemoryItem, string dataSourceFilePath)
        {
            var dataSourceFromFile = LoadFromXmlFile(dataSourceFilePath);

            if (dataSourceFromFile != null)
            {
                dataSourceFromFile.ReplaceItemByID(inMemoryItem);
                SaveXmlToFile(dataSourceFromFile);
            }
        }

        public void SaveRealTimeInformationToFile(IDataSource dataSource)
        {
            // Looks only at top-level real-time items that have a high water mark value; this lazy
            // query runs once for Any and again for the loop.
            var itemsThatCanBeRealTime =
                dataSource.DataItems.OfType<ICanBeRealTime>().Where(i => i.IsRealTime && i.HighWaterMarkValue != null);

            if (!itemsThatCanBeRealTime.Any())
            {
                return;
            }

            var dataSourceFromFile = LoadFromXmlFile(dataSource.FilePath);
            if (dataSourceFromFile == null)
            {
                return;
            }
            
            foreach (var item in itemsThatCanBeRealTime)
            {
                var itemToUpdate = dataSourceFromFile.DataItems.Find(i => i.Guid == item.Guid) as ICanBeRealTime;
                if (itemToUpdate == null)
                {
                    // A saved copy without one of these items stops the method before anything is
                    // written, so the file is left unchanged.
                    return;
                }

                itemToUpdate.HighWaterMarkColumnName = item.HighWaterMarkColumnName;
            }

            SaveXmlToFile(dataSourceFromFile);
        }

        /// <summary>
        /// Before writing, the HighWaterMarkColumnName of each real-time item that has a high water
        /// mark in the saved file is copied into the matching in-memory item, so the file's value
        /// for those items wins over the in-memory one.
        /// </summary>
        public void SaveToFile(IDataSource dataSource)
        {
            var dataSourceFromFile = LoadFromXmlFile(dataSource.FilePath);
            if (dataSourceFromFile != null)
            {
                foreach (var savedItem in dataSourceFromFile.DataItems.OfType<ICanBeRealTime>()
                    .Where(i => i.IsRealTime && i.HighWaterMarkValue != null))
                {
                    var inMemoryItem = dataSource.DataItems.Find(i => i.Guid == savedItem.Guid) as ICanBeRealTime;

                    if (inMemoryItem != null)
                    {
                        inMemoryItem.HighWaterMarkColumnName = savedItem.HighWaterMarkColumnName;
                    }
                }
            }

            SaveXmlToFile(dataSource);

            SetLastUsedFilePath(dataSource.FilePath);
        }

        /// <summary>
        /// Creates the DorlavexSyncFile and LastUsed subkeys if needed, then stores the path as
        /// LastUsed's default value; all errors are ignored.
        /// </summary>
        public void SetLastUsedFilePath(string filePath)
        {
            try
            {
                using (var hklm = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\", true))
                {
                    if (hklm != null)
                    {
                        if (!hklm.GetSubKeyNames().Contains("DorlavexSyncFile")) hklm.CreateSubKey("DorlavexSyncFile");
                        var dorlavexFileKey = hklm.OpenSubKey("DorlavexSyncFile", true);
                        if (!dorlavexFileKey.GetSubKeyNames().Contains("LastUsed")) dorlavexFileKey.CreateSubKey("LastUsed");
                        dorlavexFileKey.OpenSubKey("LastUsed", true).SetValue("", filePath);
                    }
                }
            }
            catch (Exception) { }
        }

        private void FileIOWithRetry(Action fileIOAction)
        {
            // Execute is used here and ExecuteAndCapture in the generic overload; both report the
            // outcome, and a failure after all retries is rethrown with the last exception inside.
            var result = FileIORetryPolicy.Execute(fileIOAction);

            if (result.Outcome == OutcomeType.Failure)
            {
                throw new Exception("File IO operation failed", result.FinalException);
            }
        }

        private T FileIOWithRetry<T>(Func<T> fileIOAction)
        {
            var result = FileIORetryPolicy.ExecuteAndCapture(fileIOAction);

            if (result.Outcome == OutcomeType.Failure)
            {
                throw new Exception("File IO operation failed", result.FinalException);
            }

            return result.Result;
        }

        private void SaveXmlToFile(IDataSource dataSource)
        {
            var filePath = dataSource.FilePath;
            // A data source without a path is silently not written.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            try
            {
                // A new file is written directly; an existing one goes through the backup path so
                // a failed write does not truncate it.
                if (!FileSystem.File.Exists(filePath))
                {
                    FileIOWithRetry(() => FileSystem.File.WriteAllText(filePath, dataSource.ToXML(), System.Text.Encoding.Unicode));
                }
                else
                {
                    WriteAllTextWithBackup(filePath, dataSource.ToXML(), System.Text.Encoding.Unicode);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to save to .sync file.", e);
            }
        }

        /// <summary>
        /// For example, orders.sync is written as orders.sync.temp, which then replaces orders.sync
        /// while the old content is moved to orders.sync.backup, overwriting any earlier backup.
        /// </summary>
        private void WriteAllTextWithBackup(string filePath, string contents, System.Text.Encoding encoding)
        {
            var tempPath = filePath + ".temp";
            var backupPath = filePath + ".backup";

            FileIOWithRetry(() => FileSystem.File.WriteAllText(tempPath, contents, encoding));
            FileIOWithRetry(() => FileSystem.File.Replace(tempPath, filePath, backupPath));
        }
    }
}
