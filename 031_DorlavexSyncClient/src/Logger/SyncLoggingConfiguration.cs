/*
 * Chooses and installs the NLog setup for a sync run. Batch runs first check the log folder's
 * drive type, the free space and the enabled flag, and may return an unconfigured wrapper or a
 * NullLogger. Real-time runs are configured directly. Configure builds one file target, hands it
 * to the batch or real-time retention scheme and replaces the process-wide NLog configuration. In
 * batch mode, a retention of zero days or less first deletes earlier archive files and skips the
 * retention scheme.
 */
using NLog.Config;
using NLog.Targets;
using Shared.Logging.Logger;
using System;
using System.ComponentModel;
using System.IO.Abstractions;

namespace Dorlavex.Sync.Client.Logger
{
    public enum RunMode
    {
        Batch,
        RealTime
    }

    public class SyncLoggingConfiguration
    {
        /// <summary>
        /// 100 MiB, that is 100 × 1024 × 1024 bytes; the drive needs strictly more free space than
        /// this before batch logging is written.
        /// </summary>
        private const long AVAILABLE_SPACE_LIMIT_IN_BYTES = 104_857_600;

        private const string FILE_TARGET_NAME = "logfile";

        public SyncLoggingConfiguration(
            IDriveInfoFactory driveInfoFactory, 
            string loggerName, 
            string logFolderPath, 
            int logRetentionInDays, 
            bool loggingIsEnabled)
        {
            DriveInfoFactory = driveInfoFactory;
            LogFolderPath = logFolderPath;
            LogRetentionInDays = logRetentionInDays;
            LoggingIsEnabled = loggingIsEnabled;
            LoggerName = loggerName;
        }

        /// <summary>
        /// Loggers built this way are always enabled and read drive information from the real file
        /// system.
        /// </summary>
        public static SyncLoggingConfiguration CreateFromDataSource(IDataSource dataSource)
        {
            return new SyncLoggingConfiguration(
                new FileSystem().DriveInfo,
                dataSource.DefaultLogger,
                dataSource.LogsDirectory,
                dataSource.ClientLogsRetentionInDays,
                true
            );
        }

        private bool LoggingIsEnabled { get; }
        private string LogFolderPath { get; }
        private int LogRetentionInDays { get; }
        private string LoggerName { get; }
        private IDriveInfoFactory DriveInfoFactory { get; }

        /// <summary>
        /// Each call rewrites the global NLog configuration through Configure, so the most recent
        /// call decides where every logger writes.
        /// </summary>
        public ILogger GetLogger(RunMode runMode, bool debugOn)
        {
            switch (runMode)
            {
                case RunMode.Batch:
                    return GetBatchLogger(debugOn);
                case RunMode.RealTime:
                    return GetRealTimeLogger(debugOn);
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Real-time runs skip the drive and free-space checks that batch runs apply.
        /// </summary>
        private ILogger GetRealTimeLogger(bool debugOn)
        {
            Configure(RunMode.RealTime, debugOn);
            return new NLogCurrentClassLoggerWrapper();
        }

        private ILogger GetBatchLogger(bool debugOn)
        {
            IDriveInfo driveInfo;
            try
            {
                // If this throws, or the drive is not fixed, a wrapper is returned without calling
                // Configure, so any NLog configuration already in place stays in effect.
                driveInfo = DriveInfoFactory.FromDriveName(LogFolderPath);
            }
            catch
            {
                return new NLogCurrentClassLoggerWrapper();
            }

            if (driveInfo.DriveType != System.IO.DriveType.Fixed)
            {
                return new NLogCurrentClassLoggerWrapper();
            }

            // When logging is disabled, or 100 MiB or less is free, a NullLogger is returned and
            // every message is dropped.
            if (!LoggingIsEnabled || !HasEnoughSpaceForLogs(AVAILABLE_SPACE_LIMIT_IN_BYTES, driveInfo))
            {
                return new NullLogger();
            }

            // Deletion only happens when the folder exists, and it runs before Configure, so the
            // new run starts without older logger-prefixed files.
            if (LogRetentionInDays <= 0 && System.IO.Directory.Exists(LogFolderPath))
            {
                DeleteLogFiles();
            }

            Configure(RunMode.Batch, debugOn);
            return new NLogCurrentClassLoggerWrapper();
        }

        private void Configure(RunMode runMode, bool debugOn)
        {
            var config = new LoggingConfiguration();

            var debugLevel = debugOn ? NLog.LogLevel.Debug : NLog.LogLevel.Info;
            
            FileTarget fileTarget;
            // Batch runs with no retention get a bare target: no file name, layout or archiving is
            // set here.
            if (runMode == RunMode.Batch && LogRetentionInDays <= 0)
            {
                fileTarget = new FileTarget(FILE_TARGET_NAME);
            }
            else
            {
                // The retention scheme applied next sets its own FileName and replaces this
                // timestamped one; the Layout set here is kept.
                fileTarget = new FileTarget(FILE_TARGET_NAME)
                {
                    FileName = System.IO.Path.Combine(LogFolderPath, $"{LoggerName}-{DateTime.Now:yyyyMMdd-HHmmss}.log"),
                    Layout = "${level:uppercase=true}\t${date:format=yyyy-MM-dd HH\\:mm\\:ss}\t${message}"
                };

                ApplyLogRetentionScheme(runMode, fileTarget);
            }

            // The rule covers every logger name and every level from Debug, or Info when debugOn
            // is false, up to Fatal.
            config.AddRule(debugLevel, NLog.LogLevel.Fatal, fileTarget, "*");

            NLog.LogManager.Configuration = config;
        }

        private void DeleteLogFiles()
        {
            // The pattern matches archives such as name-stamp.log but not the current name.log
            // file.
            foreach (var file in System.IO.Directory.GetFiles(LogFolderPath, $"{LoggerName}-*.log"))
            {
                System.IO.File.Delete(file);
            }
        }

        private void ApplyLogRetentionScheme(RunMode runMode, FileTarget fileTarget)
        {
            ILogRetentionScheme logRetentionScheme;

            switch (runMode)
            {
                case RunMode.Batch:
                    logRetentionScheme = new BatchLogRetentionScheme(LogRetentionInDays, LoggerName, LogFolderPath);
                    break;
                case RunMode.RealTime:
                    logRetentionScheme = new RealTimeLogRetentionScheme(LogFolderPath);
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }

            logRetentionScheme.ApplyLogRetentionScheme(fileTarget);
        }

        private static bool HasEnoughSpaceForLogs(long requiredSpaceInBytes, IDriveInfo driveInfo)
        {
            return driveInfo.AvailableFreeSpace > requiredSpaceInBytes;
        }
    }
}
