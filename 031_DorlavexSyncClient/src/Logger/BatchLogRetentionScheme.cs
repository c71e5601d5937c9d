/*
 * Sets up an NLog file target for batch runs: a fixed file named after the logger, archived by
 * date into the same folder and capped by a file count.
 */
using NLog.Layouts;
using System;
using System.IO;
using NLog.Targets;

namespace Dorlavex.Sync.Client.Logger
{
    public class BatchLogRetentionScheme : ILogRetentionScheme
    {
        public BatchLogRetentionScheme(int logRetentionInDays, string loggerName, string logFolderPath)
        {
            LogRetentionInDays = logRetentionInDays;
            LoggerName = loggerName;
            LogFolderPath = logFolderPath;
        }

        private int LogRetentionInDays { get; }
        private string LoggerName { get; }
        private string LogFolderPath { get; }

        /// <summary>
        /// Each run starts a fresh file; older ones are archived with a timestamp on startup and pruned.
        /// </summary>
        public void ApplyLogRetentionScheme(FileTarget fileTarget)
        {
            fileTarget.FileName = Path.Combine(
              LogFolderPath,
              $"{LoggerName}.log");

            fileTarget.ArchiveFileName = Path.Combine(
                LogFolderPath,
                $"{LoggerName}" + "-{#########}.log");

            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Date;
            fileTarget.EnableFileDelete = true;
            fileTarget.ArchiveDateFormat = "yyyyMMdd-HHmmss";
            // Together with the fixed FileName, this moves the previous run's file into an archive
            // each time the process starts.
            fileTarget.ArchiveOldFileOnStartup = true;
            // This caps the number of archive files, not their age: a value of 7 keeps seven
            // archives, however many days they cover.
            fileTarget.MaxArchiveFiles = LogRetentionInDays;
        }
    }
}
