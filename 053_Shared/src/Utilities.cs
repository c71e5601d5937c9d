using System;
using System.IO;
using System.Web;
using Ionic.Zip;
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
        public static DateTime DateTimeNowWithTimezone(TimeZoneInfo timeZoneInfo)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo ?? TimeZoneInfo.Utc);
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
    }
}
