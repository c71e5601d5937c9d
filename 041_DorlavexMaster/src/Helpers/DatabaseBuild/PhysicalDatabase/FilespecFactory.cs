/*
 * Builds the data and log file specifications for a build database. Each public method fills a
 * parameter object with four things: the settings path, the server's own directory, a fresh
 * GUID-suffixed file name and an optional size cap. It then hands that object to one shared
 * routine. That routine prefers the settings path and converts the path format when the database
 * host and this process run on different operating systems. It applies the cap only when the
 * max-size feature is enabled.
 */
using System.IO;
using System.Runtime.InteropServices;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models;
using Shared.GuidProvider;
using Shared.Helpers;
using Shared.Sql;
using Shared.Units;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase
{
    public class FilespecFactory
    {
        private readonly IHostEnvironment _hostEnvironment;
        private readonly IPhysicalDatabaseSettings _physicalDatabaseSettings;
        private readonly DatabaseFeatures _databaseFeatures;
        private readonly IGuidProvider _guidProvider;

        public FilespecFactory(IHostEnvironment hostEnvironment, IPhysicalDatabaseSettings physicalDatabaseSettings, DatabaseFeatures databaseFeatures, IGuidProvider guidProvider)
        {
            _hostEnvironment  = hostEnvironment;
            _physicalDatabaseSettings = physicalDatabaseSettings;
            _databaseFeatures = databaseFeatures;
            _guidProvider = guidProvider;
        }

        /// <summary>
        /// The physical file name combines the live database name with a new GUID on every call,
        /// while the logical name comes from the build database name. For example, live Sales and
        /// build Sales_B give Sales_&lt;guid&gt;.mdf and Sales_B_DATA.
        /// </summary>
        public Filespec GetDataFilespec(string liveDatabaseName, string buildDatabaseName)
        {
            var creationParameters = new FilespecCreationParameters
            {
                PathFromSettings        = _physicalDatabaseSettings.MDFPath,
                PathFromDatabase        = _hostEnvironment.GetDataDirectoryName(),
                PhysicalFileName        = $"{liveDatabaseName}_{_guidProvider.NewGuid()}.mdf",
                FilespecName            = (Identifier)(buildDatabaseName + "_DATA"),
                MaxFileSizeFromSettings = _physicalDatabaseSettings.MaxDataSize,
            };

            return GetFilespec(creationParameters);
        }

        /// <summary>
        /// Same scheme as the data file, but with the log path, log directory, .ldf extension, _LOG
        /// suffix and log size cap.
        /// </summary>
        public Filespec GetLogFilespec(string liveDatabaseName, string buildDatabaseName)
        {
            var creationParameters = new FilespecCreationParameters
            {
                PathFromSettings        = _physicalDatabaseSettings.LDFPath,
                PathFromDatabase        = _hostEnvironment.GetLogDirectoryName(),
                PhysicalFileName        = $"{liveDatabaseName}_{_guidProvider.NewGuid()}.ldf",
                FilespecName            = (Identifier)(buildDatabaseName + "_LOG"),
                MaxFileSizeFromSettings = _physicalDatabaseSettings.MaxLogSize,
            };

            return GetFilespec(creationParameters);
        }

        private Filespec GetFilespec(FilespecCreationParameters creationParameters)
        {
            
            // The configured path wins; the directory reported by the server is used only when the
            // setting has no value.
            var filePath = Path.Combine(creationParameters.PathFromSettings.GetValueOrDefault(creationParameters.PathFromDatabase), creationParameters.PhysicalFileName);

            var isCurrentOSLinux = RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

            // The path is combined using this process's conventions, so it is converted only when
            // the host environment's OS differs from the running one. When both match, it is left
            // alone.
            if (_hostEnvironment.IsLinux && !isCurrentOSLinux)
            {
                filePath = PathUtilities.TransformToLinuxFormat(filePath);
            }
            else if (!_hostEnvironment.IsLinux && isCurrentOSLinux) 
            {
                filePath = PathUtilities.TransformToWindowsFormat(filePath);
            }
            
            var filespec     = new Filespec(creationParameters.FilespecName, filePath);

            // With the feature off, or with no cap configured, the filespec carries no maximum
            // size.
            if (_databaseFeatures.EnableMaxDBSize)
            {
                filespec = creationParameters.MaxFileSizeFromSettings
                    .Map(size => filespec.WithMaxSize(size))
                    .GetValueOrDefault(filespec);
            }

            return filespec;
        }

        private class FilespecCreationParameters
        {
            public Maybe<string> PathFromSettings { get; set; }
            public string PathFromDatabase { get; set; }
            public string PhysicalFileName { get; set; }
            public Identifier FilespecName { get; set; }
            public Maybe<InformationSize> MaxFileSizeFromSettings { get; set; }
        }
    }
}
