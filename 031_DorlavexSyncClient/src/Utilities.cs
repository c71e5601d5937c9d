/*
 * Collects static helpers used across the sync client. ConnectionStringEntry wraps
 * DatabaseProperties for a connection picker that begins with an "Add new..." entry, and
 * GetUniqueConnectionStrings deduplicates entries through its Equals and GetHashCode. Column
 * helpers produce warnings, rename invalid columns and append validation messages to a caller's
 * StringBuilder, returning false rather than throwing. Database helpers test a connection by
 * opening it and check whether a sync item's table can be selected. The remaining helpers
 * normalize URLs, binary-serialize objects, find processes and write a zip file.
 */
using Newtonsoft.Json;
using NLog;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Branding;
using Shared.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using static System.Text.RegularExpressions.Regex;
using Oracle.ManagedDataAccess.Client;
using ExcelDataReader;
using Dorlavex.Constants.Sync;

namespace Dorlavex.Sync.Client
{
    public static class Utilities
    {
        /// <summary>
        /// Excel file extensions the client accepts, each given with its leading dot.
        /// </summary>
        public static readonly string[] SupportedExcelFileExtensions = { ".xls", ".xlsx", ".xlsm", ".xlsb" };
        private static readonly string[] TEXT_PREFIXES = { "U", "T" };

        /// <summary>
        /// Runs the action the given number of times (not at all for zero or less).
        /// </summary>
        public static void RepeatAction(int times, Action action)
        {
            for (var i = 0; i < times; i++)
            {
                action();
            }
        }

        /// <summary>
        /// Display item for a database connection. ConnectionString and Driver read through to
        /// DatabaseProperties and are null when it is null.
        /// </summary>
        public class ConnectionStringEntry
        {
            public string ConnectionString
            {
                get
                {
                    return DatabaseProperties?.ConnectionString;
                }
            }
            public DatabaseProperties DatabaseProperties { get; set; }
            public string Driver
            {
                get
                {
                    return DatabaseProperties?.Driver;
                }
            }
            public bool IsAddNewEntry { get; set; }

            /// <summary>
            /// The add-new entry always shows fixed text. Other entries use the masked form from
            /// GenerateTitle, which is null when DatabaseProperties is null.
            /// </summary>
            public string Title
            {
                get
                {
                    if (IsAddNewEntry)
                    {
                        return "Add new...";
                    }
                    return GenerateTitle(DatabaseProperties, true);
                }
            }

            /// <summary>
            /// Requires the exact same runtime type, then compares the add-new flag and defers to
            /// DatabaseProperties.Equals. Distinct in GetUniqueConnectionStrings relies on this.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }

                var c = obj as ConnectionStringEntry;
                return IsAddNewEntry == c.IsAddNewEntry && DatabaseProperties.Equals(c.DatabaseProperties);
            }

            /// <summary>
            /// Hashes the same two fields that Equals compares, so entries that compare equal also
            /// land in the same bucket during Distinct.
            /// </summary>
            public override int GetHashCode()
            {
                var a = DatabaseProperties;
                var b = IsAddNewEntry;
                return (a, b).GetHashCode();
            }
        }

        /// <summary>
        /// Compares pairs element by element with a separate comparer for each position. A null
        /// item hashes to 0 without calling its comparer.
        /// </summary>
        public class TupleComparer<T1, T2> : IEqualityComparer<(T1, T2)>
        {
            readonly IEqualityComparer<T1> _comp1;
            readonly IEqualityComparer<T2> _comp2;

            public TupleComparer(IEqualityComparer<T1> comp1, IEqualityComparer<T2> comp2)
            {
                this._comp1 = comp1;
                this._comp2 = comp2;
            }

            public bool Equals((T1, T2) a, (T1, T2) b)
            {
                return this._comp1.Equals(a.Item1, b.Item1) && this._comp2.Equals(a.Item2, b.Item2);
            }

            public int GetHashCode((T1, T2) obj)
            {
                var h1 = obj.Item1 == null ? 0 : this._comp1.GetHashCode(obj.Item1);
                var h2 = obj.Item2 == null ? 0 : this._comp2.GetHashCode(obj.Item2);
                return (h1, h2).GetHashCode();
            }
        }

        public static string AsURLWithTrailingSlash(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }

            // Any "://" anywhere in the string counts as a scheme, so no prefix is added then.
            if (!value.Contains("://"))
            {
                value = "http://" + value;
            }

            if (!value.EndsWith("/", StringComparison.InvariantCulture))
            {
                value = value + "/";
            }

            return value;
        }

        /// <summary>
        /// Reverses ConvertObjectToByteArray with BinaryFormatter. A null array gives null, and the
        /// returned object has to be cast by the caller.
        /// </summary>
        public static object ConvertByteArrayToObject(byte[] source)
        {
            if (source == null)
            {
                return null;
            }
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                memStream.Write(source, 0, source.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                var sourceObj = binForm.Deserialize(memStream);
                return sourceObj;
            }
        }

        /// <summary>
        /// Serializes with BinaryFormatter; the object's type must be marked serializable or
        /// Serialize throws. A null source gives null rather than an empty array.
        /// </summary>
        public static byte[] ConvertObjectToByteArray(Object source)
        {
            if (source == null)
            {
                return null;
            }
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                binForm.Serialize(memStream, source);
                var dest = memStream.ToArray();
                return dest;
            }
        }

        /// <summary>
        /// Looks only at the first character of the datatype against the ignore list. An empty
        /// datatype makes Substring throw.
        /// </summary>
        public static bool DataTypeIsValidForClientHWM(string datatype)
        {
            return !Constants.Sync.Constants.DATATYPE_PREFIXES_TO_IGNORE_FOR_CLIENT_HWM.Contains(datatype.Substring(0, 1));
        }

        /// <summary>
        /// Case-insensitive, so both "D..." and "d..." count as dates.
        /// </summary>
        public static bool DataTypeIsDate(string datatype)
        {
            return datatype.StartsWith("D", StringComparison.InvariantCultureIgnoreCase);
        }

        public static void DeleteDirectoryContents(DirectoryInfo directory)
        {
            directory.DeleteContents();
        }

        /// <summary>
        /// Doubles inner quotes CSV-style, e.g. a"b becomes "a""b".
        /// </summary>
        public static string DoubleQuoteWrap(string characters)
        {
            return "\"" + characters.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Renames the column in place unless the reason is an unsupported data type. Index 2
        /// becomes "Column3", or "Column3_1" when another column already uses "Column3".
        /// </summary>
        public static Column FixColumn(List<Column> columns, int columnIndex, InvalidColumnReason invalidColumn)
        {
            var col = columns[columnIndex];

            if(invalidColumn != InvalidColumnReason.UnsupportedDataType)
            {
                col.Name = IncrementDuplicateColumnName(columns, $"Column{columnIndex + 1}");
            }

            return col;
        }

        /// <summary>
        /// Column numbers in the messages are 1-based. Reasons without a case give null.
        /// </summary>
        public static string GenerateInvalidColumnWarning(InvalidColumnReason invalidColumn, string columnName, int index, string dataType)
        {
            switch (invalidColumn)
            {
                case InvalidColumnReason.Blank:
                    return $"Column {index + 1}'s name is blank.";

                case InvalidColumnReason.DuplicateName:
                    return $"Column {index + 1} has a duplicate name ({columnName}).";

                case InvalidColumnReason.UnsupportedDataType:
                    // Takes the text after the first colon, e.g. "X:money" gives "money". With no
                    // colon, IndexOf returns -1 and the whole string is used.
                    var lastIndex = dataType.IndexOf(':');
                    var type = dataType.Substring(lastIndex + 1);
                    return $"Column {index + 1} ({columnName}) is an unsupported data type ({type}).";

                case InvalidColumnReason.ReservedKeyword:
                    return $"Column {index + 1} ({columnName}) is a reserved keyword.";
                case InvalidColumnReason.ToomanyColons:
                    return $"Column {index + 1}'s name contains too many colons ({columnName}). Only one colon ':' is allowed per header column.";
                default:
                    return null;
            }
        }

        /// <summary>
        /// With returnMasked the masked connection string is used. A null DatabaseProperties gives
        /// null.
        /// </summary>
        public static string GenerateTitle(DatabaseProperties databaseProperties, bool returnMasked)
        {
            if (databaseProperties == null)
            {
                return null;
            }

            var connString = returnMasked ? databaseProperties.MaskedConnectionString : databaseProperties.ConnectionString;

            switch (databaseProperties.DatabaseType)
            {
                case "SQL Server":
                case "Oracle":
                    // SQL Server and Oracle titles append the driver, e.g. "conn (driver)". Other
                    // types return only the connection string, or "" when it is null.
                    return connString + " (" + databaseProperties.Driver + ")";
                default:
                    return connString ?? "";
            }

        }

        /// <summary>
        /// Matches each known type as a case-insensitive substring of the driver name. Every match
        /// overwrites the last, so the later entry in the list wins. Without a match the result is
        /// "unknown".
        /// </summary>
        public static string GetDatabaseTypeFromCustomConnection(DatabaseProperties databaseProperties)
        {
            var dbType = "unknown";

            var dbTypes = new List<string> { "SQL Server", "MySQL", "Oracle" };

            foreach (var oInnerElement in dbTypes)
            {

                if (databaseProperties.Driver.ToUpper().Contains(oInnerElement.ToUpper()))
                {
                    dbType = oInnerElement;
                }
            }

            return dbType;
        }

        /// <summary>
        /// Walks up through parent folders until one exists and returns its full path through
        /// AsPathWithTrailingSlash. It returns "" when DirectoryInfo rejects the path or no
        /// ancestor exists.
        /// </summary>
        public static string GetFirstExistingDirectory(string path)
        {
            DirectoryInfo absPath;

            try
            {
                absPath = new DirectoryInfo(path);
            }
            catch (Exception)
            {
                return "";
            }

            absPath = new DirectoryInfo(path);

            if (absPath.Exists)
            {
                return absPath.FullName.AsPathWithTrailingSlash();
            }
            else
            {
                if (absPath.Parent == null)
                {
                    return "";
                }
                else
                {
                    return GetFirstExistingDirectory(absPath.Parent.FullName);
                }
            }
        }

        /// <summary>
        /// Intersect yields each invalid character once, in the order it first appears in the name,
        /// e.g. "a/b/c" gives a single '/' if '/' is invalid.
        /// </summary>
        public static List<char> GetInvalidCharactersInSourceName(string sourceName)
        {
            var sourceNameChars = sourceName.ToCharArray();
            var invalidSourceNameChars = Constants.Sync.Constants.InvalidSourceNameCharacters();
            return sourceNameChars.Intersect(invalidSourceNameChars).ToList();
        }

        /// <summary>
        /// With a directory, keeps only processes whose main module path contains that directory's
        /// full path, compared in lower case. It loops over a copy so that removing items is
        /// allowed.
        /// </summary>
        public static List<Process> GetRunningProcesses(string processName, DirectoryInfo directory = null)
        {
            var processes = Process.GetProcessesByName(processName).ToList();

            if (directory != null)
            {
                foreach (var process in processes.ToList())
                {
                    if (!process.MainModule.FileName.ToLower().Contains(directory.FullName.ToLower()))
                    {
                        processes.Remove(process);
                    }
                }
            }

            return processes;
        }

        /// <summary>
        /// Combines connection string options from saved connection string options and new connection string options.
        /// The result includes distinct connection string options. Plus an empty "Add new..." <see cref="System.String"/> entry.
        /// Results are in no particular order.
        /// </summary>
        /// <param name="databaseProperties">The list of saved connection string options.</param>
        /// <param name="tempDatabaseProperties">The list of new connection string options.</param>
        public static List<ConnectionStringEntry> GetUniqueConnectionStrings(List<DatabaseProperties> databaseProperties, List<DatabaseProperties> tempDatabaseProperties)
        {
            // Add the unsaved TEMP entries to the EXISTING entries.
            databaseProperties = databaseProperties.Union(tempDatabaseProperties).ToList();

            // Add the special "ADD NEW" entry at the top, and union database properties.
            var result = new List<ConnectionStringEntry>()
            {
                new ConnectionStringEntry { DatabaseProperties = new DatabaseProperties(), IsAddNewEntry = true }
            };
            // Distinct then relies on ConnectionStringEntry equality, so properties repeated
            // across the saved and new lists appear once, and the add-new entry never equals a
            // normal one.
            result.AddRange(databaseProperties.Select(dp => new ConnectionStringEntry { DatabaseProperties = dp }));
            
            var uniqueConnectionStringEntries = result.Distinct().ToList();
            return uniqueConnectionStringEntries;
        }

        /// <summary>
        /// A null connection throws, and blank names give false without querying. Otherwise it
        /// looks up the table name built as source name, underscore, item name (source "Sales" and
        /// item "Orders" give "Sales_Orders") and asks IsSelectable whether it exists in the sync
        /// schema.
        /// </summary>
        public static bool IsSyncItemAvailable(SqlConnection syncDbConnection, string syncSourceName, string syncItemName)
        {
            if (syncDbConnection == null)
            {
                throw new ArgumentNullException("syncDbConnection");
            }
            if (string.IsNullOrWhiteSpace(syncSourceName) || string.IsNullOrWhiteSpace(syncItemName))
            {
                return false;
            }

            var table = syncDbConnection.DataTable("select item.ID as [ID], " +
                                                   "source.Name + '_' + item.Name as [TableName] " +
                                                   "from [sync].[Item] item, [sync].[Source] source " +
                                                   "WHERE item.SourceID = source.ID and " +
                                                   "source.Name = @syncSourceName and " +
                                                   "item.Name = @syncItemName",
                                                   new SqlParameter("syncSourceName", syncSourceName),
                                                   new SqlParameter("syncItemName", syncItemName)).Rows;

            if (table.Count == 0)
            {
                return false;
            }

            // Only the first row is used when the query returns several.
            var syncTableName = (string)table[0]["TableName"];
            return syncDbConnection.IsSelectable("sync", syncTableName);
        }

        /// <summary>
        /// Reports failure as a return value instead of throwing: null means the connection opened
        /// and closed. The provider is chosen by databaseType.
        /// </summary>
        public static Exception TestDBConnection(string databaseType, string connectionString)
        {
            try
            {
                switch (databaseType)
                {
                    case "SQL Server":
                        using (var conn = new SqlConnection(connectionString))
                        {
                            conn.Open();
                            conn.Close();
                        }
                        break;
                    case "Oracle":
                        using (var conn = new OracleConnection(connectionString))
                        {
                            conn.Open();
                            conn.Close();
                        }
                        break;
                    default: // all failed create custom connections through Odbc.  Ex:  PostgreSQL
                        using (var conn = new OdbcConnection(connectionString))
                        {
                            conn.Open();
                            conn.Close();
                        }
                        break;
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Appends to the message without clearing it. The add-new entry counts as a missing
        /// connection string even though it has a title.
        /// </summary>
        public static void ValidateDBConnectionFields(StringBuilder validationMessage, ConnectionStringEntry connectionString, string query)
        {
            if (string.IsNullOrWhiteSpace(connectionString.Title) || connectionString.IsAddNewEntry)
            {
                validationMessage.AppendLine("Connection string is required.");
            }
            if (string.IsNullOrWhiteSpace(query))
            {
                validationMessage.AppendLine("Query is required.");
            }
        }

        /// <summary>
        /// Decodes the stream's bytes as UTF-8 and writes them back as text into a single entry,
        /// then saves the archive to zipFilePath, replacing any existing file. Any failure is
        /// rethrown with the path in the message.
        /// </summary>
        public static void WriteMemoryStreamToZipFile(MemoryStream memoryStream, string zippedFileName, string zipFilePath)
        {
            try
            {
                using (var zipStream = new MemoryStream())
                {
                    // leaveOpen is true so zipStream is still usable after the archive is
                    // disposed. Disposing it first writes the zip's central directory, without
                    // which the copied file would be incomplete.
                    using (var csvArchive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
                    {
                        var zippedCSV = csvArchive.CreateEntry(zippedFileName);
                        using (var entryStream = new StreamWriter(zippedCSV.Open()))
                        {
                            entryStream.Write(Encoding.UTF8.GetString(memoryStream.ToArray()));
                        }
                    }

                    using (var fileStream = new FileStream(zipFilePath, FileMode.Create))
                    {
                        // Rewinds the stream, since writing the archive left its position at the
                        // end.
                        zipStream.Position = 0;
                        zipStream.CopyTo(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error writing memory stream to zip file {zipFilePath}.", ex);
            }
        }

        /// <summary>
        /// Tries the base name, then base_1, base_2 and so on until no column uses the candidate.
        /// The comparison is case-sensitive, and the query runs again on every pass.
        /// </summary>
        private static string IncrementDuplicateColumnName(List<Column> columns, string columnName)
        {
            var i = 0;
            var baseName = columnName;
            var columnNames = columns.Select(c => c.Name);

            while (columnNames.Contains(columnName))
            {
                i++;
                columnName = $"{baseName}_{i}";
            }

            return columnName;
        }

        /// <summary>
        /// Column names are compared ignoring case. Every missing name gets its own message instead
        /// of the loop stopping at the first one.
        /// </summary>
        public static bool ValidateColumnsExist(IEnumerable<string> columnNames, IEnumerable<Column> itemColumns, StringBuilder validationMessage, string columnDescription)
        {
            var allExist = true;
            var itemColumnNames = itemColumns.Select(col => col.Name);
            foreach (var columnName in columnNames)
            {
                if (!itemColumnNames.Contains(columnName, StringComparison.OrdinalIgnoreCase))
                {
                    validationMessage.AppendLine($"{columnDescription} column '{columnName}' was not found on the data item.");
                    allExist = false;
                }
            }
            return allExist;
        }

        public static bool ValidateColumnExists(
            string columnName,
            IEnumerable<Column> itemColumns,
            StringBuilder validationMessage,
            string columnDescription)
        {
            var columnNames = new List<string>
            {
                columnName
            };
            return ValidateColumnsExist(columnNames, itemColumns, validationMessage, columnDescription);
        }

        /// <summary>
        /// Reports every disabled column. An empty sequence gives true.
        /// </summary>
        public static bool ValidateColumnsAreEnabled(IEnumerable<Column> columns, StringBuilder validationMessage, string columnDescription)
        {
            var allEnabled = true;
            foreach (var column in columns)
            {
                if (!column.IsEnabled)
                {
                    validationMessage.AppendLine($"{columnDescription} column '{column.Name}' must be enabled.");
                    allEnabled = false;
                }
            }
            return allEnabled;
        }

        public static bool ValidateColumnIsEnabled(Column column, StringBuilder validationMessage, string columnDescription)
        {
            var columns = new List<Column>
            {
                column
            };
            return ValidateColumnsAreEnabled(columns, validationMessage, columnDescription);
        }

        /// <summary>
        /// Unlike DataTypeIsDate, the "D" check here is case-sensitive. The type must also yield at
        /// least one date format.
        /// </summary>
        public static bool ValidateColumnIsDateTime(Column column, StringBuilder validationMessage, string columnDescription)
        {
            if (!column.Type.StartsWith("D") || !Dorlavex.Sync.CrossRuntime.Utilities.GetDateFormatsForDataType(column.Type).Any())
            {
                validationMessage.AppendLine($"{columnDescription} column '{column.Name}' must have a DateTime datatype.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects any type whose first character is on the client high water mark ignore list, and
        /// names that type in the message.
        /// </summary>
        public static bool ValidateColumnForHighWaterMark(Column column, StringBuilder validationMessage)
        {
            if (!DataTypeIsValidForClientHWM(column.Type))
            {
                validationMessage.AppendLine($"High Water Mark column '{column.Name}' has invalid datatype {column.Type}.");
                return false;
            }

            return true;
        }
    }
}
