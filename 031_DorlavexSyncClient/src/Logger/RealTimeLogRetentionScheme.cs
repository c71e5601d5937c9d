/*
 * Sets up an NLog file target for real-time runs: a single RealTime.log that rolls over by size
 * and keeps a bounded number of archives.
 */
using NLog.Layouts;
using NLog.Targets;
using System.IO;

namespace Dorlavex.Sync.Client.Logger
{
    public class RealTimeLogRetentionScheme : ILogRetentionScheme
    {
        private const int MAX_AMOUNT_OF_LOG_FILES = 10;
        private const int MAX_LOG_FILE_SIZE = 5000000;

        public RealTimeLogRetentionScheme(string logFolderPath)
        {
            LogFolderPath = logFolderPath;
        }

        private string LogFolderPath { get; }

        public void ApplyLogRetentionScheme(FileTarget fileTarget)
        {
            fileTarget.FileName = Path.Combine(LogFolderPath, "RealTime.log");

            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
            // The file rolls once it exceeds 5000000 bytes, about 4.8 MiB, and at most ten rolled
            // archives are kept.
            fileTarget.ArchiveAboveSize = MAX_LOG_FILE_SIZE;
            fileTarget.MaxArchiveFiles = MAX_AMOUNT_OF_LOG_FILES;
        }
    }
}
