/*
 * Gathers settings for syncing data from sources: schema names, timeouts, status and type strings,
 * column and length limits, HWM placeholders, part-file formatting and name rules.
 * InvalidSourceNameCharacters merges a fixed character list with the platform's invalid path and
 * file name characters, and GetSyncSqlTimeout turns the seconds constant into a TimeSpan. Nested
 * classes group the status, type, mode and unit values, and most collections are single shared
 * instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dorlavex.Constants.Sync
{
    public static class Constants
    {
        public const string DEFAULT_SYNC_SCHEMA = "sync";
        /// <summary>
        /// Built at compile time as "[sync]", the square-bracket identifier quoting used by SQL
        /// Server.
        /// </summary>
        public const string DEFAULT_SYNC_SCHEMA_ESCAPED = "[" + DEFAULT_SYNC_SCHEMA + "]";
        public const string AddNewConnectionEntryString = "Add new...";
        /// <summary>
        /// 3600 seconds is one hour, the same as JsonRequestTimeout.
        /// </summary>
        public const int DB_EXTRACT_QUERY_TIMEOUT = 3600; // seconds

        public static class ItemStatuses
        {
            public const string AVAILABLE = "Available";
            public const string CANCELED = "Canceled";
            public const string FAILED = "Failed";
            public const string QUEUED = "Queued";
            public const string SYNCING = "Syncing";
            public const string PROCESSING = "Processing";
            public const string PROCESSING_PENDING = "ProcessingPending";
            public const string UNAVAILABLE = "Unavailable";

            public static string[] QUEUED_OR_SYNCING = new string[] { QUEUED, SYNCING };
        }

        /// <summary>
        /// "U" also appears in CharacterDataIdentifiers, DATATYPE_PREFIXES_TO_IGNORE_FOR_CLIENT_HWM
        /// and COLUMN_WIDTH_OPTIMISATION_PREFIXES.
        /// </summary>
        public const string DEFAULT_COLUMN_TYPE = "U";
        public const int JsonRequestTimeout = 3600; // seconds
        public const int MAX_TEXT_LENGTH = 8000;
        public const int MIN_TEXT_LENGTH = 1;
        public const int MAX_UNICODE_TEXT_LENGTH = 4000;
        public const int MIN_UNICODE_TEXT_LENGTH = 1;
        /// <summary>
        /// Each pair of Oracle names, and the three SQL Server names, hold identical text, so any
        /// of them compares equal to the same stored value.
        /// </summary>
        public const string ORACLE_DATABASE_TYPE_STRING = "Oracle";
        public const string OracleDatabaseTypeString = "Oracle";
        public const string SQL_SERVER_DATABASE_TYPE_STRING = "SQL Server";
        public const string SQLServerDatabaseTypeString = "SQL Server";
        public const string SQLServerDriverName = "SQL Server";
        public const string MySQLDatabaseTypeString = "MySQL";
        public const string CustomDatabaseTypeString = "Custom";
        public const string SYNC_MOMENT_NAME = "SyncMoment";
        public const string SYNC_ROW_NUMBER_NAME = "SyncRowNumber";
        public const string SYNC_ITEM_PART_INDEX_COLUMN_NAME = "DorlavexSyncPartFileIndex";
        public const string USER_SOURCE_PREFIX = "User_";
        public const int COLUMN_SIZE_STEP = 10;
        public const int SYNC_SQL_TIMEOUT_SECONDS = 12000; // seconds

        public const string SEQUENCE_COLUMN_NAME = "Sequence";

        public static class SourceStatuses
        {
            public const string AVAILABLE = "Available";
            public const string CANCELED = "Canceled";
            public const string FAILED = "Failed";
            public const string SYNCING = "Syncing";
            public const string PROCESSING = "Processing";
            public const string PROCESSING_PENDING = "ProcessingPending";

            /// <summary>
            /// Covers Syncing plus both processing states, so a check against this array matches
            /// more than a comparison with SYNCING.
            /// </summary>
            public static readonly string[] SyncingStates = { SYNCING, PROCESSING, PROCESSING_PENDING };
        }

        public static class SourceTypes
        {
            public const string STANDARD = "Standard";
            public const string USER_UPLOAD = "UserUpload";
            public const string STAGING = "Staging";
            public const string INTERNALMANAGED = "InternalManaged";

            public static readonly string[] SourceTypeArray = { STANDARD, USER_UPLOAD, STAGING, INTERNALMANAGED };
        }

        /// <summary>
        /// "T" is not a .NET format specifier and is copied literally; fff gives milliseconds, and
        /// HH gives a 24-hour clock.
        /// </summary>
        public const string SQL_SERVER_STRING_TO_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fff";
        /// <summary>
        /// "(1 = 1)" is always true in SQL, so a query that uses this predicate filters no rows.
        /// </summary>
        public const string HWM_DEFAULT_PREDICATE = "(1 = 1)";
        /// <summary>
        /// The double braces are literal text in these constants; passing one through string.Format
        /// would reduce them to single braces.
        /// </summary>
        public const string HWM_PREDICATE_PLACEHOLDER = "{{_HWM_}}";
        public const string HWM_VALUE_PLACEHOLDER = "{{_HWM_VALUE_}}";
        public const string HWM_VALUE_RAW_PLACEHOLDER = "{{_HWM_VALUE_RAW_}}";
        public static readonly List<string> SQL_TEXT_TYPES = new List<string> { "varchar", "nvarchar" };
        public static readonly List<string> CharacterDataIdentifiers = new List<string> { "X", "U", "C", "P", "T" };
        public static readonly List<string> DATATYPE_PREFIXES_TO_IGNORE_FOR_CLIENT_HWM = new List<string> { "U", "T" };
        public static readonly string[] COLUMN_WIDTH_OPTIMISATION_PREFIXES = { "U", "T" };
        public const string SQL_NULL = "NULL";

        public const string PART_FILE_DELIMITER = "|";
        public const char PART_FILE_QUOTE_CHARACTER = '"';
        public const string SHARED_USER_UPLOAD_SOURCE = "Shared User Uploads";

        /// <summary>
        /// Copies InvalidCharacters, appends the platform's invalid path and file name characters,
        /// and removes duplicates, so the result differs by operating system; a new list is
        /// returned on each call. Reading InvalidCharacters, which is declared lower down, works
        /// because the method runs only when called, after the static fields are set.
        /// </summary>
        public static List<char> InvalidSourceNameCharacters()
        {
            var allInvalidChars = new List<char>(Constants.InvalidCharacters);
            var pathInvalidChars = Path.GetInvalidPathChars();
            var fileNameInvalidChars = Path.GetInvalidFileNameChars();
            allInvalidChars.AddRange(pathInvalidChars.AsEnumerable());
            allInvalidChars.AddRange(fileNameInvalidChars.AsEnumerable());
            return allInvalidChars.Distinct().ToList();
        }

        /// <summary>
        /// '_' is in this list but is not excluded by SOURCE_NAME_REGEX, while ':', '*' and '?' are
        /// excluded by the regex but are not listed here.
        /// </summary>
        public static readonly List<char> InvalidCharacters = new List<char> { '@', '#', '_', '\\', '/', '<', '>', '|', '"' };

        /// <summary>
        /// Lower-case with a leading dot; List.Contains compares case-sensitively, so ".CSV" does
        /// not match.
        /// </summary>
        public static readonly List<string> SupportedFileTypeExtensions = new List<string> { ".csv", ".psv", ".tsv", ".txt", ".xls", ".xlsx", ".xlsb" };

        /// <summary>
        /// "dorlavex_split_" does not start with "split_", so a prefix check must test each entry.
        /// </summary>
        public static readonly string[] SPLIT_ITEM_PREFIXES = { "split_", "dorlavex_split_" };

        /// <summary>
        /// Literal copies of the ItemStatuses values SYNCING, PROCESSING and UNAVAILABLE.
        /// </summary>
        public static readonly string[] COLUMN_MAPPINGS_UNAVAILABLE_STATUSES = { "Syncing", "Processing", "Unavailable" };

        public static string COLUMN_MAPPINGS_KEY = "ColumnMappings";

        public static string[] RESERVED_COLUMN_NAMES = { SYNC_ROW_NUMBER_NAME, SYNC_MOMENT_NAME, SYNC_ITEM_PART_INDEX_COLUMN_NAME };

        public const string DEFAULT_INVALID_DATE_PLACEHOLDER = "1900-01-01 00:00:00";
        /// <summary>
        /// In this verbatim string "" is one quote character. The class rejects @ # \ / &lt; &gt; |
        /// " : * ?, and + requires at least one character, so "Sales East" matches while "a/b" and
        /// an empty string do not.
        /// </summary>
        public const string SOURCE_NAME_REGEX = @"^[^@#\\/<>|"":*?]+$";
        /// <summary>
        /// Requires one or more characters with no dot, so "orders" matches and "orders.csv" does
        /// not.
        /// </summary>
        public const string ITEM_NAME_REGEX = @"^[^\.]+$";
        public const string CHOOSE_SNAPSHOT_PERIOD = "(Choose Snapshot Period)";

        public const int MIN_SNAPSHOT_RETENTION_DAYS = 0;
        public const int MAX_SNAPSHOT_RETENTION_DAYS = 9999;

        public const string BUDGET_SOURCE_PREFIX = "BFP_BudgetSource_";

        /// <summary>
        /// 12000 seconds gives a TimeSpan of 03:20:00, which is 3 hours 20 minutes.
        /// </summary>
        public static TimeSpan GetSyncSqlTimeout()
        {
            return TimeSpan.FromSeconds(SYNC_SQL_TIMEOUT_SECONDS);
        }

        public static class AuthenticationTypes
        {
            public const string BASIC = "BASIC";
            public const string NONE = "NONE";
        }

        public static class IncrementalProcessTypes
        {
            public const string BY_DATE = "ByDate";
            public const string BY_KEY = "ByKey";
            public const string REAL_TIME = "RealTime";
        }

        public static class ItemTypes
        {
            public const string SPLIT_VIEW = "SplitView";
            public const string STANDARD = "Standard";
            public const string VIEW = "View";
        }

        public static class RunModes
        {
            public const string BATCH = "Batch";
            public const string REAL_TIME = "RealTime";
            public const string SELECTED_ONLY = "SelectedOnly";
        }

        public static class SnapshotPeriods
        {
            public const string DAILY = "Daily";
            public const string MONTHLY = "Monthly";
            /// <summary>
            /// Ends in a space, so appended text reads like "Custom - Quarterly".
            /// </summary>
            public const string CUSTOM_PERIOD_PREFIX = "Custom - ";
        }

        public static class SyncInitiators
        {
            public const string PROGRAMMATIC_API = "ProgrammaticAPI";
            public const string WEB_API = "WebAPI";
            public const string LEGACY_WEB_API = "LegacyWebAPI";
            public const string DIRECT_UPLOAD = "DirectUpload";
            public const string REAL_TIME_DATA_INGESTOR = "RealTimeDataIngestor";
        }

        public static class TimeUnits
        {
            public const string HOURS = "hours";
            public const string MINUTES = "minutes";
            public const string SECONDS = "seconds";

            /// <summary>
            /// Returns a fresh list on each call, in the order hours, minutes, seconds.
            /// </summary>
            public static List<string> AsList()
            {
                return new List<string> { HOURS, MINUTES, SECONDS };
            }
        }
    }
}
