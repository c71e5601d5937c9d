using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using Ionic.Zip;
using Shared.Extensions;
using Shared.Sql.Connection;
using TimeZoneConverter;

namespace Shared
{
    public static partial class Utilities
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static int GetUnixTime()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// The time zone for an IANA id ("Europe/London") or a Windows id ("GMT Standard Time").
        /// </summary>
        public static TimeZoneInfo TimeZoneInfoFromIanaZoneID(string ianaZoneID)
        {
            return TZConvert.GetTimeZoneInfo(ianaZoneID);
        }

        /// <summary>
        /// As TimeZoneInfoFromIanaZoneID, but a blank or unknown id gives UTC instead of throwing.
        /// </summary>
        public static TimeZoneInfo GetTimezoneInfo(string timezone)
        {
            if (string.IsNullOrWhiteSpace(timezone))
            {
                return TimeZoneInfo.Utc;
            }

            return TZConvert.TryGetTimeZoneInfo(timezone, out var timeZoneInfo) ? timeZoneInfo : TimeZoneInfo.Utc;
        }

        /// <summary>
        /// The current wall-clock time in the zone (Kind Unspecified).
        /// </summary>
        public static DateTime DateTimeNowWithTimezone(this TimeZoneInfo timeZoneInfo)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo ?? TimeZoneInfo.Utc);
        }

        /// <summary>
        /// The Windows time zone id for an IANA id ("Europe/London" gives "GMT Standard Time").
        /// </summary>
        public static string IanaToWindows(string ianaId)
        {
            return TZConvert.IanaToWindows(ianaId);
        }

        /// <summary>
        /// The MIME type for the file name's extension, "application/octet-stream" when unknown.
        /// </summary>
        public static string GetMimeTypeFromFilename(string fileName)
        {
            return MimeMapping.GetMimeMapping(fileName ?? string.Empty);
        }

        /// <summary>
        /// Extracts every entry of the zip into the folder (created when missing), then deletes the
        /// zip. The zip is kept when extraction fails.
        /// </summary>
        public static void UnzipAndDeleteFile(string zipFilePath, string extractPath, ExtractExistingFileAction existingFileAction)
        {
            Directory.CreateDirectory(extractPath);
            using (var zip = ZipFile.Read(zipFilePath))
            {
                zip.ExtractAll(extractPath, existingFileAction);
            }

            File.Delete(zipFilePath);
        }

        /// <summary>
        /// A built database is ready when it exists and is online; a build that was cancelled
        /// part way can leave it missing or offline.
        /// </summary>
        public static bool DorlavexDatabaseIsReady(this IWrappedSqlConnection connection, string databaseName)
        {
            return connection.DatabaseExistsAndIsOnline(databaseName);
        }

        /// <summary>
        /// When the database was created, in UTC: each build creates a new database and swaps it
        /// in by renaming, so this is the start of the build that produced it. Null when there is
        /// no such database.
        /// </summary>
        public static DateTime? DorlavexDatabaseLastBuilt(this IWrappedSqlConnection connection, string databaseName)
        {
            return connection.NullableDateTime(
                "select dateadd(minute, datediff(minute, getdate(), getutcdate()), create_date) from sys.databases where name = @name",
                null,
                new SqlParameter("@name", SqlDbType.NVarChar, 128) { Value = databaseName });
        }

        /// <summary>
        /// The size of the connection's current database in MB, data and log files together.
        /// </summary>
        public static decimal GetDatabaseSize(this IWrappedSqlConnection connection)
        {
            var size = connection.ExecuteScalar("select cast(sum(cast(size as bigint)) * 8 / 1024.0 as decimal(18, 2)) from sys.database_files");
            return size == null || size == DBNull.Value ? 0m : Convert.ToDecimal(size);
        }

        /// <summary>
        /// The columns of the sync table [sync].[tableName] other than the loader's own
        /// SyncRowNumber, quoted and comma-separated in column order for a select list. The
        /// connection is opened when closed and left as it was.
        /// </summary>
        public static string GetPublicColumnNames(SqlConnection connection, string tableName)
        {
            var wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed) connection.Open();
            try
            {
                var columns = new List<string>();
                using (var command = new SqlCommand("select name from sys.columns where object_id = object_id(quotename('sync') + '.' + quotename(@tableName)) order by column_id", connection))
                {
                    command.Parameters.Add(new SqlParameter("@tableName", SqlDbType.NVarChar, 128) { Value = tableName });
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            columns.Add(reader.GetString(0));
                        }
                    }
                }

                return string.Join(", ", columns
                    .Where(c => !string.Equals(c, "SyncRowNumber", StringComparison.OrdinalIgnoreCase))
                    .Select(c => c.QuoteIdentifier()));
            }
            finally
            {
                if (wasClosed) connection.Close();
            }
        }
    }
}
