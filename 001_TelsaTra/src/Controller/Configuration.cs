/*
 * Installs a web application into IIS with its SQL Server databases, and can roll an install back
 * from a zip backup. One shared Configuration instance holds the existing and the new settings
 * that callers fill in, and two BackgroundWorkers run InstallWork and RestoreWork off the UI
 * thread. Each run follows a fixed order of steps: IIS objects, application files, then databases.
 * Every step updates one shared WorkerProgress, which reports a percentage and step text back to
 * the UI. Before files or databases are replaced, the run archives or backs them up into a
 * DorlavexBackupRecord, whose XML ends up inside an EDABackup+… zip that GetBackupRecords and
 * LoadBackupRecord later list and read back.
 */
using Ionic.Zip;
using InstallerLib;
using Microsoft.Web.Administration;
using TelsaTra.Controller.Actions;
using TelsaTra.Properties;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;

namespace TelsaTra.Controller
{
    public sealed class Configuration
    {
        /// <summary>
        /// Created once, when the type is first used. The constructor is private, so Instance is
        /// the only way to reach it, and every caller shares the same fields and ServerManager.
        /// </summary>
        private static readonly Configuration instance = new Configuration();

        // Fields

        public DorlavexBackupRecord BackupRecord;

        /// <summary>
        /// Connection details used by every SQL step of a run: backups, restores, install actions,
        /// permission grants and script runs. This class only reads this field and never sets it.
        /// </summary>
        public SQLUtilities.SQLConnectionDetails DBConnectionDetails;
        /// <summary>
        /// Filled by LoadExistingDatabaseNames, and null until then. Install and restore steps test
        /// membership here to choose between backing up, creating or upgrading a database.
        /// CopyAppDbStep adds the names it creates, so later steps in the same run treat those
        /// databases as existing.
        /// </summary>
        public List<string> ExistingDatabaseNames;
        /// <summary>
        /// Passed with NewDorlavexMasterDetails to the licence action when a new licence key is
        /// applied.
        /// </summary>
        public DorlavexMasterDetails ExistingDorlavexMasterDetails;
        public List<string> ExistingSQLUsers;
        public List<string> ExistingSystemDatabaseNames;
        /// <summary>
        /// Details of the application being upgraded. A parallel upgrade copies databases from the
        /// names in ExistingWebConfigDetails rather than from these.
        /// </summary>
        public WebApplicationDetails ExistingWebApplicationDetails;
        /// <summary>
        /// Source of the database names that a parallel upgrade copies from, and of the LDAP
        /// settings migrated when the existing install is not using its own authentication.
        /// </summary>
        public WebConfigDetails ExistingWebConfigDetails;

        /// <summary>
        /// Runs InstallWork on a background thread. Progress reporting is switched on because
        /// WorkerProgress calls ReportProgress, which BackgroundWorker refuses when reporting is
        /// off.
        /// </summary>
        public BackgroundWorker InstallWorker;
        public DorlavexMasterDetails NewDorlavexMasterDetails;

        /// <summary>
        /// Passed to the master database install action only on a normal install. A parallel
        /// upgrade copies the existing master database and installs without this password.
        /// </summary>
        public string NewDorlavexUserPassword;

        public WebApplicationDetails NewWebApplicationDetails;
        /// <summary>
        /// Names of the databases to create or upgrade, the SQL login to grant, and the settings
        /// written into web.config.
        /// </summary>
        public WebConfigDetails NewWebConfigDetails;
        /// <summary>
        /// Runs RestoreWork, which expects BackupRecord to have been set by LoadBackupRecord first.
        /// </summary>
        public BackgroundWorker RestoreWorker;

        
        /// <summary>
        /// Record of what the current run has archived or backed up. Each worker creates a new one
        /// when it starts, and the helpers save it to BackupRecord.xml after every change, so the
        /// file always reflects the latest backup taken.
        /// </summary>
        DorlavexBackupRecord currentInstallBackupRecord;

        /// <summary>
        /// Replaced by EnsureNET4IsRegistered after the framework is registered, so later lookups
        /// read the IIS configuration afresh. Changes made through it take effect only at
        /// CommitChanges.
        /// </summary>
        ServerManager iisManager;

        /// <summary>
        /// Set at the start of each worker run. Every step helper writes step text and counts
        /// through it, so those helpers can only be used while a run is in progress.
        /// </summary>
        WorkerProgress progress;


        // Constructors
        Configuration()
        {
            // One ServerManager serves all IIS reads and writes until EnsureNET4IsRegistered
            // replaces it.
            iisManager = new ServerManager();

            ExistingDorlavexMasterDetails = new DorlavexMasterDetails();
            NewDorlavexMasterDetails = new DorlavexMasterDetails();

            ExistingWebConfigDetails = new WebConfigDetails();
            NewWebConfigDetails = new WebConfigDetails();

            ExistingWebApplicationDetails = new WebApplicationDetails();
            NewWebApplicationDetails = new WebApplicationDetails();

            InstallWorker = new BackgroundWorker { WorkerReportsProgress = true };
            // DoWork handlers run on a thread-pool thread. They report back only through
            // ProgressChanged and the DoWork result, which holds the run's WorkerProgress.
            InstallWorker.DoWork += InstallWork;

            RestoreWorker = new BackgroundWorker { WorkerReportsProgress = true };
            RestoreWorker.DoWork += RestoreWork;
        }


        // Properties
        public static Configuration Instance
        {
            get
            {
                return instance;
            }
        }


        // Methods
        public static Dictionary<string, List<DateTime>> GetBackupRecords()
        {
            // Groups the backup zips in the executable's directory by site and application. The
            // key is the site name followed by the application path ("/" for a root application),
            // and the value lists the stamps parsed from the file names. For example,
            // EDABackup+Site+api+<stamp>.zip splits on '+' into four parts and gives key Site/api.
            // EDABackup+Site+<stamp>.zip has three parts and gives key Site/.
            var values = new Dictionary<string, List<DateTime>>();

            var executableDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // '+' is literal in this pattern, so only names that start with EDABackup+ and end in
            // .zip match. Subfolders are not searched.
            var backups = Directory.GetFiles(executableDirectory, @"EDABackup+*.zip", SearchOption.TopDirectoryOnly);

            foreach (var backup in backups)
            {
                // Stripping the directory prefix leaves the bare file name, in the
                // EDABackup+site[+app]+stamp.zip form that InstallWork and RestoreWork build.
                var toCheck = backup.Replace(executableDirectory, "");

                var parts = toCheck.Split(new[] { "+" }, StringSplitOptions.None);

                var results = parts[1];
                var path = "/";
                string dateStr;

                if (parts.Length > 3)
                {
                    path += parts[2];
                    dateStr = parts[3].Replace(@".zip", "");
                }
                else
                {
                    dateStr = parts[2].Replace(@".zip", "");
                }

                var folderName = results + path;

                // The key is added before the stamp is parsed, so a file whose stamp does not
                // parse still produces an entry, possibly with an empty list.
                if (!values.ContainsKey(folderName))
                    values[folderName] = new List<DateTime>();

                // A stamp that is not in yyyyMMddHHmmss form is skipped silently.
                try
                {
                    values[folderName].Add(DateTime.ParseExact(dateStr, @"yyyyMMddHHmmss", CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                }
            }

            return values;
        }

        /// <summary>
        /// Checks that the given login can connect and holds sysadmin; when it cannot, Message
        /// gives the reason. Connection and query errors do not propagate: they become a failed
        /// Result carrying the exception message.
        /// </summary>
        public static Result ValidateDatabaseInstallationCredentials(string serverName, bool isUsingIntegratedSecurity, string username, string password)
        {
            var validateInstallationLoginResult = new Result();

            if (string.IsNullOrWhiteSpace(serverName))
            {
                validateInstallationLoginResult.Passed = false;
                validateInstallationLoginResult.Message = @"Invalid SQL Server name.";
                return validateInstallationLoginResult;
            }

            try
            {
                using (var connection = SQLUtilities.GetSQLConnection(serverName, isUsingIntegratedSecurity, username, password))
                {
                    //Check that logged in user has sysadmin
                    var command = new SqlCommand("SELECT sysadmin FROM master..syslogins WHERE UPPER(name) = UPPER(@username)", connection)
                                    {
                                        CommandType = CommandType.Text
                                    };
                    // A null username is sent as an empty string, so the parameter always has a
                    // value.
                    command.Parameters.AddWithValue("@username", (object)username ?? string.Empty);

                    // ExecuteScalar gives null when no login row matches and DBNull when the
                    // column is NULL. DBNull converts to an empty string, so both cases report
                    // that the user does not exist.
                    var objSysAdmin = command.ExecuteScalar();
                    string isSysAdmin = null;
                    if (objSysAdmin != null)
                    {
                        isSysAdmin = objSysAdmin.ToString();
                    }

                    if (objSysAdmin == null || string.IsNullOrWhiteSpace(isSysAdmin))
                    {
                        validateInstallationLoginResult.Passed = false;
                        validateInstallationLoginResult.Message = @"User '" + username + "' does not exist.";
                        return validateInstallationLoginResult;
                    }
                    // Members of the role come back as 1; any other value, such as 0, fails the
                    // check.
                    if (isSysAdmin != "1")
                    {
                        validateInstallationLoginResult.Passed = false;
                        validateInstallationLoginResult.Message = @"User does not have sysadmin privileges.";
                        return validateInstallationLoginResult;
                    }
                }
            }
            catch (Exception ex)
            {
                validateInstallationLoginResult.Passed = false;
                validateInstallationLoginResult.Message = ex.Message;
                return validateInstallationLoginResult;
            }

            validateInstallationLoginResult.Passed = true;

            return validateInstallationLoginResult;
        }

        /// <summary>
        /// Reads the IIS settings of an existing application into a WebApplicationDetails marked as
        /// not new, or returns null when the site or application is not found. A missing site makes
        /// GetApplications return null, so this method returns before site is dereferenced.
        /// </summary>
        public WebApplicationDetails GetApplicationDetails(string siteName, string applicationName)
        {
            var site = iisManager.Sites.SingleOrDefault(s => s.Name == siteName);
            var application = GetApplication(siteName, applicationName);

            if (application == null)
                return null;

            var details = new WebApplicationDetails
                              {
                                  ApplicationPath = application.Path,
                                  ApplicationPool = application.ApplicationPoolName,
                                  FilesLocation = GetApplicationFileLocation(application),
                                  IsNewApplication = false
                              };
            // Binding information has the form address:port:host, so "*:8080:" splits into three
            // values and yields port 8080. Bindings that split into any other count, such as IPv6
            // addresses with extra colons, are skipped. When several http or https bindings
            // qualify, the last one wins.
            foreach (var binding in site.GetCollection("bindings"))
            {
                string protocol = (string)binding["protocol"];
                string bindingInformation = (string)binding["bindingInformation"];

                if (protocol.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    var values = bindingInformation.Split(':');
                    if (values.Length == 3)
                        details.PortNumber = values[1];
                }
            }


            details.SiteName = siteName;
            // The site's physical path comes from the first virtual directory of its first
            // application. It stays unset when the site has no application or directory.
            if (site.Applications.Count > 0 && site.Applications[0].VirtualDirectories.Count > 0)
                details.SitePhysicalPath = site.Applications[0].VirtualDirectories[0].PhysicalPath;

            return details;
        }

        /// <summary>
        /// Returns the paths of the site's applications, or an empty list when the site cannot be
        /// found.
        /// </summary>
        public List<string> GetApplicationPaths(string siteName)
        {
            var applicationPaths = new List<string>();
            var applications = GetApplications(siteName);

            if (applications != null)
            {
                foreach (var application in applications)
                    applicationPaths.Add(application.Path);
            }

            return applicationPaths;
        }

        /// <summary>
        /// Lists every pool name known to the current ServerManager, for the caller to offer as
        /// choices.
        /// </summary>
        public List<string> GetApplicationPoolNames()
        {
            var applicationPoolNames = new List<string>();
            var applicationPools = GetApplicationPools();

            foreach (var applicationPool in applicationPools)
                applicationPoolNames.Add(applicationPool.Name);

            return applicationPoolNames;
        }

        /// <summary>
        /// Lists every site name known to the current ServerManager.
        /// </summary>
        public List<string> GetSiteNames()
        {
            var siteNames = new List<string>();
            var sites = GetSites();

            foreach (var site in sites)
                siteNames.Add(site.Name);

            return siteNames;
        }

        /// <summary>
        /// Returns true when no pool has this name, because GetExistingOrCreateApplicationPool will
        /// then create one on v4.0. For an existing pool it returns true only when the runtime
        /// version is exactly "v4.0", so an empty version or any other string gives false.
        /// </summary>
        public bool IsNewOrNET40OrHigherApplicationPool(string applicationPoolName)
        {
            var existingApplicationPool = GetApplicationPools().SingleOrDefault(ap => ap.Name == applicationPoolName);
            if (existingApplicationPool == null) return true;

            var managedRuntimeVersion = existingApplicationPool.ManagedRuntimeVersion;
            return managedRuntimeVersion == "v4.0";
        }

        /// <summary>
        /// Reads the BackupRecord.xml entry of one backup zip into BackupRecord, which RestoreWork
        /// then uses. The zip name is rebuilt from the key and date produced by GetBackupRecords:
        /// "Site/api" becomes Site+api, and "Site/" becomes Site once the trailing slash is
        /// trimmed. The date string, in yyyy-MM-dd HH:mm:ss form, is turned back into the
        /// yyyyMMddHHmmss stamp.
        /// </summary>
        public void LoadBackupRecord(string siteAndApplicationPath, string dateTime)
        {
            var filename = AppDomain.CurrentDomain.BaseDirectory + @"EDABackup+" + siteAndApplicationPath.TrimEnd('/').Replace("/", "+") + "+" + DateTime.ParseExact(dateTime, @"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyyMMddHHmmss") + ".zip";

            var record = new DorlavexBackupRecord();

            // If no entry is named BackupRecord.xml, the record keeps its constructor defaults.
            using (var zip = ZipFile.Read(filename))
            {
                foreach (var entry in zip)
                {
                    if (entry.FileName == @"BackupRecord.xml")
                    {
                        using (var stream = new MemoryStream())
                        {
                            entry.Extract(stream);
                            // Extract leaves the stream positioned at its end, so it is rewound
                            // before the XML is deserialized.
                            stream.Seek(0, SeekOrigin.Begin);
                            record.LoadValuesFromReader(new StreamReader(stream));
                        }
                    }
                }
            }

            BackupRecord = record;
        }

        /// <summary>
        /// Lists the server's user databases, sorted, and stores the list in ExistingDatabaseNames
        /// for the workers. System databases are fetched first over a separate connection and left
        /// out. If the schema query fails, the error is only logged, and the list gathered so far
        /// (possibly empty) is returned and stored.
        /// </summary>
        public List<string> LoadExistingDatabaseNames(string serverName, bool integratedSecurity, string username = null, string password = null)
        {
            var databaseNames = new List<string>();
            var systemDatabaseNames = LoadSystemDatabaseNames(serverName, integratedSecurity, username, password);

            using (var sqlConnection = SQLUtilities.GetSQLConnection(serverName, integratedSecurity, username, password))
            {
                try
                {
                    const string databaseNameField = "database_name";
                    // The Databases schema collection returns one row per database, with the name
                    // in the database_name column.
                    var dtDatabase = sqlConnection.GetSchema(@"Databases");
                    foreach (DataRow row in dtDatabase.Rows)
                    {
                        var databaseName = row.Field<string>(databaseNameField);
                        if (!systemDatabaseNames.Contains(databaseName))
                            databaseNames.Add(databaseName);
                    }
                }
                catch (Exception ex)
                {
                    // Couldn't reach the server - ActionText is already displaying the error message
                    Console.WriteLine(ex);
                }
            }

            databaseNames.Sort();
            return ExistingDatabaseNames = databaseNames;
        }

        /// <summary>
        /// Lists enabled logins that use SQL authentication (type 'S'), sorted, and stores them in
        /// ExistingSQLUsers; Windows logins are not included. Query errors are logged and leave the
        /// list as gathered.
        /// </summary>
        public List<string> LoadExistingSQLUsers(string serverName, bool integratedSecurity, string username = null, string password = null)
        {
            var userNames = new List<string>();

            using (var sqlConnection = SQLUtilities.GetSQLConnection(serverName, integratedSecurity, username, password))
            {
                try
                {
                    //REF: http://technet.microsoft.com/en-us/library/ms178629.aspx
                    var cmdUsers = new SqlCommand(@"select name from sys.server_principals where type='S' and is_disabled=0;", sqlConnection);
                    var reader = cmdUsers.ExecuteReader();
                    while (reader.Read())
                    {
                        userNames.Add(reader[0] as string);
                    }
                }
                catch (Exception ex)
                {
                    // Couldn't reach the server - ActionText is already displaying the error message
                    Console.WriteLine(ex);
                }
            }

            userNames.Sort();
            return ExistingSQLUsers = userNames;
        }

        /// <summary>
        /// Returns the four built-in databases plus any distribution database, sorted, and stores
        /// them in ExistingSystemDatabaseNames. LoadExistingDatabaseNames uses this list to filter
        /// its own results.
        /// </summary>
        public List<string> LoadSystemDatabaseNames(string serverName, bool integratedSecurity, string username = null, string password = null)
        {
            var databaseNames = new List<string>();

            using (var sqlConnection = SQLUtilities.GetSQLConnection(serverName, integratedSecurity, username, password))
            {
                try
                {
                    var cmdDatabases = new SqlCommand(@"select name from sys.databases where name in ('master', 'model', 'msdb', 'tempdb') or is_distributor = 1", sqlConnection);
                    var reader = cmdDatabases.ExecuteReader();
                    while (reader.Read())
                    {
                        var name = reader[0] as string;
                        databaseNames.Add(name);
                    }
                }
                catch (Exception ex)
                {
                    // Couldn't reach the server - ActionText is already displaying the error message
                    Console.WriteLine(ex);
                }
                databaseNames.Sort();
                return ExistingSystemDatabaseNames = databaseNames;
            }
        }

        /// <summary>
        /// Takes the first virtual directory as the application's file location, so the application
        /// must have at least one.
        /// </summary>
        private static string GetApplicationFileLocation(Application application)
        {
            return application.VirtualDirectories[0].PhysicalPath;
        }

        /// <summary>
        /// Matches the application path exactly and case-sensitively, for example "/api", and
        /// returns null when the site or path is not found.
        /// </summary>
        private Application GetApplication(string siteName, string applicationName)
        {
            var applications = GetApplications(siteName);
            if (applications != null)
            {
                foreach (var application in applications)
                {
                    if (application.Path == applicationName)
                        return application;
                }
            }
            return null;
        }

        private ApplicationPoolCollection GetApplicationPools()
        {
            return iisManager.ApplicationPools;
        }

        /// <summary>
        /// Returns null both when the site does not exist and when the lookup throws, so callers
        /// only need a null check.
        /// </summary>
        private ApplicationCollection GetApplications(string SiteName)
        {
            try
            {
                var site = iisManager.Sites[SiteName];
                return site?.Applications;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private SiteCollection GetSites()
        {
            return iisManager.Sites;
        }

        /// <summary>
        /// Puts BackupRecord.xml from the executable's directory into the given backup zip, opening
        /// the zip when it exists and creating it otherwise, then deletes the loose XML. The entry
        /// goes in the zip's root, where LoadBackupRecord looks for it, and an existing entry is
        /// replaced rather than duplicated.
        /// </summary>
        private static void MoveBackupXMLIntoZip(string zipFilePath)
        {
            var backupRecordFileInfo = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + @"BackupRecord.xml");
            var zipFileInfo = new FileInfo(zipFilePath);

            using (var zip = zipFileInfo.Exists ? ZipFile.Read(zipFileInfo.FullName) : new ZipFile(zipFileInfo.FullName))
            {
                if (zip.ContainsEntry(@"BackupRecord.xml"))
                    zip.UpdateFile(backupRecordFileInfo.FullName, @"\");
                else
                    zip.AddFile(backupRecordFileInfo.FullName, @"\");
                zip.Save();
            }
            backupRecordFileInfo.Delete();
        }

        /// <summary>
        /// Zips the whole destination directory, records the zip in the current backup record and
        /// saves the record, then deletes the directory's contents except the excluded entries.
        /// Excluded entries are still archived. Both branches count two minor steps, so progress
        /// advances the same whether or not the directory held anything.
        /// </summary>
        private void ArchiveAndDeleteExistingDirectory(DirectoryInfo directory, string zipFileName, List<FileSystemInfo> excludeFromDelete = null)
        {
            if (directory.GetFiles().Length > 0 || directory.GetDirectories().Length > 0)
            {
                progress.StepMinor = "Archiving existing files from destination directory";

                using (var zip = new ZipFile())
                {
                    zip.ParallelDeflateThreshold = -1; //Disable parallel deflate to make partial unzip possible
                    zip.AddDirectory(directory.FullName);
                    zip.Save(zipFileName);
                }
                progress.NumCompletedMinorSteps++;

                // The record is saved before anything is deleted, so the XML on disk already names
                // the archive if the deletion then fails.
                currentInstallBackupRecord.ApplicationFilesZipFilename = zipFileName;
                currentInstallBackupRecord.Save();

                progress.StepMinor = "Deleting existing files from destination directory";
                DeleteContents(directory, excludeFromDelete);
            }
            else
            {
                progress.NumCompletedMinorSteps++;
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Stores a database backup in the slot of the current record that matches the database
        /// type, then saves the record at once. A type outside the four handled values throws
        /// before anything is stored.
        /// </summary>
        private void AttachBackupToCurrentInstall(AppDatabaseType type, DorlavexBackupRecord.DatabaseRecord backupRecord)
        {
            switch (type)
            {
                case AppDatabaseType.Master:
                    currentInstallBackupRecord.DorlavexMasterBackupRecord = backupRecord;
                    break;
                case AppDatabaseType.Rebates:
                    currentInstallBackupRecord.DorlavexRebatesBackupRecord = backupRecord;
                    break;
                case AppDatabaseType.Sync:
                    currentInstallBackupRecord.DorlavexSyncBackupRecord = backupRecord;
                    break;
                case AppDatabaseType.Crm:
                    currentInstallBackupRecord.DorlavexCRMBackupRecord = backupRecord;
                    break;
                default:
                    throw new ArgumentException(@"Unexpected type.", nameof(type));
            }

            currentInstallBackupRecord.Save();
        }

        /// <summary>
        /// Backs up the named database only if ExistingDatabaseNames lists it. A name not in the
        /// list, including null, just counts the step; either way exactly one minor step is added.
        /// </summary>
        private void BackupAppDatabaseStep(AppDatabaseType type, string dbName)
        {
            if (ExistingDatabaseNames.Contains(dbName))
            {
                progress.StepMinor = $"Backing up {type.UserFacingName()}";

                AttachBackupToCurrentInstall(type, BackupDatabase(dbName));
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Takes a full backup of a database and returns what a restore needs. The data file
        /// directory and the logical data and log file names come from the database's sysfiles, and
        /// the backup file name is built here.
        /// </summary>
        private DorlavexBackupRecord.DatabaseRecord BackupDatabase(string databaseName)
        {
            var backupRecord = new DorlavexBackupRecord.DatabaseRecord { DatabaseName = databaseName };

            using (var sqlConnection = SQLUtilities.GetSQLConnection(DBConnectionDetails))
            {
                var nowDateTimeStr = DateTime.Now.ToString("yyyyMMddHmmss");

                // First grab the name of the .mdf and .ldf files

                SqlCommand cmdMasterFiles;

                // Doubling ']' keeps any database name inside the bracketed identifier. Each
                // sysfiles row gives a logical name and a physical path.
                cmdMasterFiles = new SqlCommand($"select name, filename from [{databaseName?.Replace("]", "]]")}]..sysfiles", sqlConnection);

                var reader = cmdMasterFiles.ExecuteReader();
                while (reader.Read())
                {
                    // A file whose physical path contains .mdf is taken as the data file and
                    // supplies the data directory; every other file counts as the log file. When
                    // there are several files of one kind, the last row read wins.
                    if (reader.GetString(1).Contains(".mdf"))
                    {
                        backupRecord.DataFilesPath = Path.GetDirectoryName(reader.GetString(1));
                        backupRecord.MdfFile = reader.GetString(0);
                    }
                    else
                    {
                        backupRecord.LdfFile = reader.GetString(0);
                    }
                }

                reader.Close();

                // Characters that are invalid in file names split the name and are replaced by
                // '_'. So "A:B" becomes "A_B_", followed by the timestamp and ".bak".
                backupRecord.BackupFilename = String.Join("_", databaseName.Split(Path.GetInvalidFileNameChars())) + "_" + nowDateTimeStr + ".bak";

                // CommandTimeout 0 removes the client timeout, so a long backup is not cut off.
                // Quotes in the file name are doubled for the string literal.
                cmdMasterFiles = new SqlCommand($"backup database [{backupRecord.DatabaseName?.Replace("]", "]]")}] to disk = '{backupRecord.BackupFilename?.Replace("'", "''")}'", sqlConnection)
                                     {
                                         CommandTimeout = 0
                                     };
                cmdMasterFiles.ExecuteNonQuery();

            }

            return backupRecord;
        }

        /// <summary>
        /// Writes the embedded package into the destination as EDA.zip, extracts it over the
        /// directory and deletes it, counting three minor steps. The directory's FullName ends with
        /// a separator, as GetExistingOrCreateDirectory builds it, so the zip lands inside the
        /// directory.
        /// </summary>
        private void CopyAndExtractFilePackage(DirectoryInfo directory)
        {
            progress.StepMinor = @"Copying file package to destination directory";

            var zipFilePath = directory.FullName + @"EDA.zip";

            File.WriteAllBytes(zipFilePath, Resources.DorlavexZIP);
            progress.NumCompletedMinorSteps += 1;

            ExtractZipFile(directory, zipFilePath);

            DeleteZipFile(zipFilePath);
        }

        /// <summary>
        /// Used by a parallel upgrade: backs up the existing database, records that backup in the
        /// current record, and restores it under the new name. Adding the new name to
        /// ExistingDatabaseNames makes the next install step upgrade it rather than create it. If
        /// either name is blank, nothing happens and no step is counted.
        /// </summary>
        private void CopyAppDbStep(AppDatabaseType type, string existingDbName, string newDbName)
        {
            if (string.IsNullOrWhiteSpace(existingDbName) ||
                string.IsNullOrWhiteSpace(newDbName))
                return;

            progress.StepMinor = @"Copying existing " + type.UserFacingName();

            var backup = BackupDatabase(existingDbName);

            AttachBackupToCurrentInstall(type, backup);
            RestoreDatabase(backup, newDbName);

            ExistingDatabaseNames.Add(newDbName);

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Creates the login the web application will use, makes it owner of the four application
        /// databases, and lets it create databases. With integrated security the login is NETWORK
        /// SERVICE, the identity that GetExistingOrCreateApplicationPool gives new pools.
        /// </summary>
        private void CreateUserAndGrantSQLPermissions(WebConfigDetails webConfigDetails)
        {
            progress.StepMinor = @"Giving application's SQL account required permissions";

            var useIntegratedSecurity = webConfigDetails.DBIsUsingIntegratedSecurity;
            var masterDbName = webConfigDetails.DorlavexMasterName;
            var rebatesDbName = webConfigDetails.DorlavexRebatesName;
            var syncDbName = webConfigDetails.DorlavexSyncName;
            var crmDbName = webConfigDetails.CRMDatabaseName;

            // The integrated-security name is already bracketed because it contains a backslash
            // and a space.
            var dbUsername = useIntegratedSecurity ? @"[NT AUTHORITY\NETWORK SERVICE]" : webConfigDetails.DBUsername;
            var dbPassword = webConfigDetails.DBPassword;

            using (var conn = SQLUtilities.GetSQLConnection(DBConnectionDetails))
            {
                if (useIntegratedSecurity)
                {
                    SQLUtilities.TryCreateIntegratedSecurityLogin(conn);
                }
                else
                {
                    SQLUtilities.TryCreateLoginWithUsernamePassword(conn, dbUsername, dbPassword);
                }

                SQLUtilities.TryGiveLoginDbOwner(conn, masterDbName, dbUsername);
                SQLUtilities.TryGiveLoginDbOwner(conn, syncDbName, dbUsername);
                SQLUtilities.TryGiveLoginDbOwner(conn, crmDbName, dbUsername);
                SQLUtilities.TryGiveLoginDbOwner(conn, rebatesDbName, dbUsername);
                SQLUtilities.TryGiveLoginPermissionToCreateDatabases(conn, dbUsername);
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Deletes the temporary package zip once its contents are extracted, and counts one step.
        /// </summary>
        private void DeleteZipFile(string zipFilePath)
        {
            progress.StepMinor = @"Cleaning up zip file";

            var zipFileInfo = new FileInfo(zipFilePath);
            zipFileInfo.Delete();

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Registers ASP.NET 4 with IIS for both the 32-bit and 64-bit framework folders, running
        /// aspnet_regiis -ir in each and waiting for it to exit. When no framework path is found
        /// nothing runs, but the step is still counted.
        /// </summary>
        private void EnsureNET4IsRegistered()
        {
            var netFrameworkDirectory = Utilities.GetNETFramework4FullInstallPath();

            if (!string.IsNullOrWhiteSpace(netFrameworkDirectory))
            {
                progress.StepMinor = @"Ensuring that .NET 4.6.2 is registered with IIS";

                var processInfo =
                    new ProcessStartInfo(netFrameworkDirectory + "aspnet_regiis.exe", "-ir")
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        };
                var process = Process.Start(processInfo);
                process.WaitForExit();

                // The second folder comes from swapping the folder name. A path containing
                // Framework64 becomes the Framework one; any other path has Framework changed to
                // Framework64.
                var otherFramework = netFrameworkDirectory.Contains("Framework64") ? netFrameworkDirectory.Replace(@"Framework64", @"Framework") : netFrameworkDirectory.Replace(@"Framework", @"Framework64");
                processInfo =
                    new ProcessStartInfo(otherFramework + "aspnet_regiis.exe", "-ir")
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden
                        };
                process = Process.Start(processInfo);
                process.WaitForExit();
                // A new ServerManager is created so the IIS objects that follow are read from
                // configuration loaded after registration.
                iisManager = new ServerManager();
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Extracts every entry into the directory, silently overwriting files of the same name,
        /// and counts one step.
        /// </summary>
        private void ExtractZipFile(DirectoryInfo directory, string zipFilePath)
        {
            progress.StepMinor = @"Extracting files from zip file";

            using (var zip = ZipFile.Read(zipFilePath))
            {
                foreach (var zipEntry in zip)
                    zipEntry.Extract(directory.FullName, ExtractExistingFileAction.OverwriteSilently);
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Finds the application with the given path on the site, or creates it in the given
        /// directory. Only a newly created application is assigned the pool; an existing one keeps
        /// its current pool. One step is counted.
        /// </summary>
        private Application GetExistingOrCreateApplication(Site site, string IISApplicationPath, DirectoryInfo directory, ApplicationPool applicationPool)
        {
            Application app = null;

            if (site != null && site.Applications.Count(
                    a => a.Path == IISApplicationPath
                    ) > 0)
            {
                progress.StepMinor = @"Retrieving existing application";
                app = site.Applications.Single(a => a.Path == IISApplicationPath);
            }

            if (app == null)
            {
                progress.StepMinor = @"Creating new application";
                if (IISApplicationPath == @"/")
                {
                    // If it's a root application, rather than create an application make it a virtual directory on the default application.
                    // We do this because you can't create an application on top of an existing application.
                    app = site.Applications[0];
                    app.VirtualDirectories[0].PhysicalPath = directory.FullName;
                }
                else
                {
                    app = site.Applications.Add(IISApplicationPath, directory.FullName);
                }

                app.ApplicationPoolName = applicationPool.Name;
            }

            progress.NumCompletedMinorSteps++;

            return app;
        }

        /// <summary>
        /// Returns the named pool, or creates one set up for this application: .NET 4 runtime,
        /// NETWORK SERVICE identity, no idle timeout and no scheduled recycling. An existing pool
        /// is returned with its settings untouched. Nothing is saved until InstallWork commits.
        /// </summary>
        private ApplicationPool GetExistingOrCreateApplicationPool(string applicationPoolName)
        {
            ApplicationPool ap = null;
            ApplicationPoolCollection aps = GetApplicationPools();
            if (aps.Any(
                ap2 => ap2.Name == applicationPoolName
                ))
            {
                progress.StepMinor = @"Retrieving existing application pool";
                ap = aps.Single(ap2 => ap2.Name == applicationPoolName);
            }

            if (ap == null)
            {
                progress.StepMinor = @"Creating new application pool";
                ap = iisManager.ApplicationPools.Add(applicationPoolName);

                ap.ManagedRuntimeVersion = "v4.0";
                ap.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
                // TimeSpan.Zero turns off both the idle shutdown and the periodic restart.
                ap.ProcessModel.IdleTimeout = TimeSpan.Zero;
                ap.Recycling.PeriodicRestart.Time = TimeSpan.Zero;

                //Start always running
                var startMode = ap.Attributes.FirstOrDefault(a => string.Equals(a.Name, "startmode", StringComparison.OrdinalIgnoreCase));
                // If the pool's schema has no startMode attribute, nothing is set.
                if (startMode != null) startMode.Value = 1;
            }

            progress.NumCompletedMinorSteps++;

            return ap;
        }

        /// <summary>
        /// Expands environment variables, turns '/' into '\' and ensures exactly one trailing
        /// backslash, so "/inetpub/app/" becomes "\inetpub\app\" and later code can append file
        /// names directly. The directory is created when missing, and one step is counted.
        /// </summary>
        private DirectoryInfo GetExistingOrCreateDirectory(string IISFileLocation)
        {
            DirectoryInfo dir = null;

            var destinationDirectory = Environment.ExpandEnvironmentVariables(IISFileLocation).Replace('/', '\\').TrimEnd('\\') + "\\";
            if (!Directory.Exists(destinationDirectory))
            {
                progress.StepMinor = @"Creating destination directory";
                dir = Directory.CreateDirectory(destinationDirectory);
            }
            else
            {
                dir = new DirectoryInfo(destinationDirectory);
            }

            progress.NumCompletedMinorSteps++;

            return dir;
        }

        /// <summary>
        /// Returns the named site, or creates one on the given port. A new site's root application
        /// gets the pool, and its physical path comes from the details, with that folder created if
        /// needed. An existing site is returned unchanged. Convert.ToInt32 gives 0 for a null port
        /// and throws on text that is not a number.
        /// </summary>
        private Site GetExistingOrCreateSite(WebApplicationDetails applicationDetails, ApplicationPool applicationPool)
        {
            Site site = null;

            var siteName = applicationDetails.SiteName;
            var sites = GetSites();

            if (sites.Any(
                s => s.Name == siteName
                ))
            {
                progress.StepMinor = @"Retrieving existing site";
                site = sites.Single(s => s.Name == siteName);
            }

            if (site == null)
            {
                progress.StepMinor = @"Creating new site";
                // The site is created with an empty physical path, which is filled in below once
                // the folder exists.
                site = iisManager.Sites.Add(siteName, "", Convert.ToInt32(applicationDetails.PortNumber));
                site.Applications[0].ApplicationPoolName = applicationPool.Name;

                var directory = new DirectoryInfo(Environment.ExpandEnvironmentVariables(applicationDetails.SitePhysicalPath));
                var destinationDirectory = directory.FullName.Replace('/', '\\').TrimEnd('\\') + "\\";
                if (!Directory.Exists(destinationDirectory))
                    Directory.CreateDirectory(destinationDirectory);

                site.Applications[0].VirtualDirectories[0].PhysicalPath = destinationDirectory;
            }

            progress.NumCompletedMinorSteps++;

            return site;
        }

        /// <summary>
        /// Grants the pool's identity full control of the directory, inherited by subfolders and
        /// files. The rule is added to the existing ACL rather than replacing it. Only the
        /// application-pool, NETWORK SERVICE and specific-user identities get a rule; other
        /// identity types return without one.
        /// </summary>
        private void GiveApplicationPoolIdentityWriteAccess(DirectoryInfo directory, ApplicationPool applicationPool)
        {
            progress.StepMinor = @"Giving application pool's identity access to file directory";

            string identityName = "";
            switch (applicationPool.ProcessModel.IdentityType)
            {
                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    identityName = @"IIS APPPOOL\" + applicationPool.Name;
                    break;
                case ProcessModelIdentityType.NetworkService:
                    identityName = @"NETWORK SERVICE";
                    break;
                case ProcessModelIdentityType.SpecificUser:
                    identityName = applicationPool.ProcessModel.UserName;
                    break;
                default: // Identity is system
                    progress.NumMinorSteps++;
                    return;
            }

            var directorySecurity = directory.GetAccessControl();
            var fileSystemAccessRule = new FileSystemAccessRule(
                    identityName,
                                          FileSystemRights.FullControl,
                                          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                          PropagationFlags.None,
                                          AccessControlType.Allow
                                          );

            directorySecurity.AddAccessRule(fileSystemAccessRule);
            directory.SetAccessControl(directorySecurity);

            progress.NumMinorSteps++;
        }

        /// <summary>
        /// Runs the CRM database install action, creating or upgrading the database as
        /// isNewDatabase says, with its step text and one counted step.
        /// </summary>
        private void InstallDorlavexCRMStep(bool isNewDatabase, string dorlavexCRMDatabaseName, string dorlavexMasterDatabaseName)
        {
            var action = new InstallDorlavexCRMDatabaseAction(DBConnectionDetails, isNewDatabase, dorlavexCRMDatabaseName, dorlavexMasterDatabaseName);
            progress.StepMinor = action.ActionText;
            action.Run();
            progress.NumCompletedMinorSteps++;
        }

        private void InstallDorlavexMasterStep(bool isNewDatabase, string dorlavexMasterDatabaseName, string dorlavexUserPassword = null)
        {
            var action = new InstallDorlavexMasterDatabaseAction(DBConnectionDetails, isNewDatabase, dorlavexMasterDatabaseName, dorlavexUserPassword);
            progress.StepMinor = action.ActionText;
            action.Run();
            progress.NumCompletedMinorSteps++;
        }

        private void InstallDorlavexRebatesStep(bool isNewDatabase, string dorlavexRebatesDatabaseName, string dorlavexMasterDatabaseName)
        {
            var action = new InstallDorlavexRebatesDatabaseAction(DBConnectionDetails, isNewDatabase, dorlavexRebatesDatabaseName, dorlavexMasterDatabaseName);
            progress.StepMinor = action.ActionText;
            action.Run();
            progress.NumCompletedMinorSteps++;
        }

        private void InstallDorlavexSyncStep(bool isNewDatabase, string dorlavexSyncDatabaseName)
        {
            var action = new InstallDorlavexSyncDatabaseAction(DBConnectionDetails, isNewDatabase, dorlavexSyncDatabaseName);
            progress.StepMinor = action.ActionText;
            action.Run();
            progress.NumCompletedMinorSteps++;
        }

        private void InstallQueryEngineStep(string SQLDorlavexMaster)
        {
            var action = new InstallQueryEngineAction(DBConnectionDetails, SQLDorlavexMaster);
            progress.StepMinor = action.ActionText;
            action.Run();
        }

        /// <summary>
        /// Runs the install on the worker thread in a fixed order. It records the start, sets up
        /// IIS, stops an existing pool, archives and replaces the files, and restarts the pool. It
        /// then backs up or copies each database and runs its install, grants SQL permissions, and
        /// applies settings, licence and LDAP migration. Finally it writes web.config and packs the
        /// backup record into the backup zip. Any exception ends the run with a failed Result
        /// holding the exception text, and work already done is not undone.
        /// </summary>
        private void InstallWork(object sender, DoWorkEventArgs e)
        {
            progress = new WorkerProgress(InstallWorker, "Install");

            try
            {
                // The record's time also stamps the backup zip name below, so one run's file
                // archive and database backups share a single record.
                currentInstallBackupRecord = new DorlavexBackupRecord(DateTime.Now) { DBServer = NewWebConfigDetails.DBServerName, FilesLocationPath = NewWebApplicationDetails.FilesLocation, IISApplicationPath = NewWebApplicationDetails.ApplicationPath, IISSite = NewWebApplicationDetails.SiteName };

                // Computed before GetExistingOrCreateApplicationPool runs, because that call
                // creates the pool and would make this always false.
                var newApplicationPool = !GetApplicationPools().Any(ap => ap.Name == NewWebApplicationDetails.ApplicationPool);
                var isFirstMasterInstall = !ExistingDatabaseNames.Contains(NewWebConfigDetails.DorlavexMasterName);
                var isNewCRMDatabase = !string.IsNullOrWhiteSpace(NewWebConfigDetails.CRMDatabaseName) && !ExistingDatabaseNames.Contains(NewWebConfigDetails.CRMDatabaseName);

                // Configure IIS
                progress.StepMajor = @"Configuring IIS";

                EnsureNET4IsRegistered();

                var directory = GetExistingOrCreateDirectory(NewWebApplicationDetails.FilesLocation);
                var applicationPool = GetExistingOrCreateApplicationPool(NewWebApplicationDetails.ApplicationPool);
                var site = GetExistingOrCreateSite(NewWebApplicationDetails, applicationPool);
                var application = GetExistingOrCreateApplication(site, NewWebApplicationDetails.ApplicationPath, directory, applicationPool);

                // Site, pool and application changes made above are held in the ServerManager
                // until this commit.
                iisManager.CommitChanges();

                // If it's a new application pool, we can move on before starting it (avoids some bugs later on)
                if (!newApplicationPool)
                    StopApplicationPool(applicationPool);
                else
                {
                    progress.NumCompletedMinorSteps++;
                }

                // Named in the form GetBackupRecords parses: a root application gives
                // EDABackup+Site+<stamp>.zip, and "/api" gives EDABackup+Site+api+<stamp>.zip.
                var currentFilesBackupName =
                    $"EDABackup+{NewWebApplicationDetails.SiteName}{(NewWebApplicationDetails.ApplicationPath == "/" ? "" : NewWebApplicationDetails.ApplicationPath.Replace("/", "+"))}+{currentInstallBackupRecord.InstallDateTime.ToString("yyyyMMddHHmmss")}.zip";

                var excludeFromDelete = new List<FileSystemInfo>();

                // Exclude directories that we know the webservice will create itself
                var syncDirectory = Path.Combine(directory.FullName, "Sync");
                // Only folders that exist are excluded. DeleteContents matches them by exact
                // FullName, which Path.Combine builds without a trailing separator, the same way
                // GetDirectories returns them.
                if (Directory.Exists(syncDirectory))
                    excludeFromDelete.Add(new DirectoryInfo(syncDirectory));

                var logsDirectory = Path.Combine(directory.FullName, "Logs");
                if (Directory.Exists(logsDirectory))
                    excludeFromDelete.Add(new DirectoryInfo(logsDirectory));

                ArchiveAndDeleteExistingDirectory(directory, currentFilesBackupName, excludeFromDelete);

                // Add service files
                CopyAndExtractFilePackage(directory);
                GiveApplicationPoolIdentityWriteAccess(directory, applicationPool);

                if (!newApplicationPool)
                    StartApplicationPool(applicationPool);

                // Configure SQL Server
                progress.StepMajor = @"Configuring SQL Server";

                // A normal install backs up the databases the new settings point at, then upgrades
                // them in place. A parallel upgrade leaves those alone and copies the existing
                // databases instead.
                if (!NewWebApplicationDetails.IsParallelUpgrade)
                {
                    BackupAppDatabaseStep(AppDatabaseType.Master, NewWebConfigDetails.DorlavexMasterName);
                    BackupAppDatabaseStep(AppDatabaseType.Sync, NewWebConfigDetails.DorlavexSyncName);
                    BackupAppDatabaseStep(AppDatabaseType.Crm, NewWebConfigDetails.CRMDatabaseName);
                    BackupAppDatabaseStep(AppDatabaseType.Rebates, NewWebConfigDetails.DorlavexRebatesName);
                }
                else
                {
                    progress.NumCompletedMinorSteps += 2;
                }

                if (NewWebApplicationDetails.IsParallelUpgrade)
                {
                    // If this is a parallel upgrade we need install (i.e. copy) the existing database
                    CopyAppDbStep(AppDatabaseType.Master, ExistingWebConfigDetails.DorlavexMasterName, NewWebConfigDetails.DorlavexMasterName);
                    // After a successful copy the new name is in ExistingDatabaseNames, so the
                    // install runs as an upgrade of the copy.
                    InstallDorlavexMasterStep(!ExistingDatabaseNames.Contains(NewWebConfigDetails.DorlavexMasterName), NewWebConfigDetails.DorlavexMasterName);
                }
                else
                {
                    progress.NumCompletedMinorSteps++;
                    InstallDorlavexMasterStep(!ExistingDatabaseNames.Contains(NewWebConfigDetails.DorlavexMasterName), NewWebConfigDetails.DorlavexMasterName, NewDorlavexUserPassword);
                }
                // The query engine goes into the master database right after that database is
                // installed or upgraded.
                InstallQueryEngineStep(NewWebConfigDetails.DorlavexMasterName);

                if (NewWebApplicationDetails.IsParallelUpgrade)
                {
                    CopyAppDbStep(AppDatabaseType.Sync, ExistingWebConfigDetails.DorlavexSyncName, NewWebConfigDetails.DorlavexSyncName);
                }
                else
                {
                    progress.NumCompletedMinorSteps++;
                }
                InstallDorlavexSyncStep(!ExistingDatabaseNames.Contains(NewWebConfigDetails.DorlavexSyncName), NewWebConfigDetails.DorlavexSyncName);

                // The CRM database is optional; with no name, its copy and install steps are both
                // counted as done.
                if (!string.IsNullOrWhiteSpace(NewWebConfigDetails.CRMDatabaseName))
                {
                    if (NewWebApplicationDetails.IsParallelUpgrade)
                    {
                        CopyAppDbStep(AppDatabaseType.Crm, ExistingWebConfigDetails.CRMDatabaseName, NewWebConfigDetails.CRMDatabaseName);
                    }
                    else
                    {
                        progress.NumCompletedMinorSteps++;
                    }
                    InstallDorlavexCRMStep(!ExistingDatabaseNames.Contains(NewWebConfigDetails.CRMDatabaseName), NewWebConfigDetails.CRMDatabaseName, NewWebConfigDetails.DorlavexMasterName);
                }
                else
                {
                    progress.NumCompletedMinorSteps += 2;
                }

                // Rebates is also optional. When it is installed, the master database is then told
                // that rebates are enabled.
                if (!string.IsNullOrWhiteSpace(NewWebConfigDetails.DorlavexRebatesName))
                {
                    if (NewWebApplicationDetails.IsParallelUpgrade)
                    {
                        CopyAppDbStep(AppDatabaseType.Rebates, ExistingWebConfigDetails.DorlavexRebatesName, NewWebConfigDetails.DorlavexRebatesName);
                    }
                    else
                    {
                        progress.NumCompletedMinorSteps++;
                    }
                    InstallDorlavexRebatesStep(!ExistingDatabaseNames.Contains(NewWebConfigDetails.DorlavexRebatesName), NewWebConfigDetails.DorlavexRebatesName, NewWebConfigDetails.DorlavexMasterName);
                    EnableRebatesOnMaster(NewWebConfigDetails.DorlavexMasterName);
                }

                // Runs after all the databases are installed, so the grants cover any created in
                // this run.
                CreateUserAndGrantSQLPermissions(NewWebConfigDetails);

                // Called even without a CRM database, because it counts its step in either case.
                IntegrateDorlavexCRM(NewWebConfigDetails.DorlavexMasterName, NewWebConfigDetails.CRMDatabaseName, isNewCRMDatabase);

                // The licence is applied only when a new key was entered, and its section text
                // becomes the major step.
                if (!string.IsNullOrWhiteSpace(NewDorlavexMasterDetails.LicenceKey))
                {
                    var action = new ApplyDorlavexMasterLicenceAction(NewWebConfigDetails.DorlavexMasterName, ExistingDorlavexMasterDetails, NewDorlavexMasterDetails, DBConnectionDetails);
                    progress.StepMajor = action.SectionText;
                    action.Run();
                    progress.NumCompletedMinorSteps++;
                }

                // LDAP details from the existing configuration are moved into the master database
                // when that configuration is not using Dorlavex authentication.
                if (!ExistingWebConfigDetails.IsUsingDorlavexAuthentication)
                    MigrateLDAPDetails(NewWebConfigDetails.DorlavexMasterName, ExistingWebConfigDetails);
                else
                {
                    progress.NumCompletedMinorSteps++;
                }

                // Configure Web Application
                progress.StepMajor = @"Configuring Web Application";

                progress.StepMinor = @"Building web configuration file";
                WebConfigUtilities.CreateWebConfig(directory, NewWebConfigDetails);
                progress.NumCompletedMinorSteps++;

                // The XML is packed when files were archived, the master database was backed up,
                // or the CRM database was backed up. A first install into an empty folder with no
                // existing databases matches none of these and leaves no backup zip.
                if (!(string.IsNullOrWhiteSpace(currentInstallBackupRecord.ApplicationFilesZipFilename) &&
                      currentInstallBackupRecord.DorlavexMasterBackupRecord == null) ||
                    currentInstallBackupRecord.DorlavexCRMBackupRecord != null)
                {
                    progress.StepMajor = @"Finalising Backup";

                    //If we actually backed something up

                    progress.StepMinor = @"Moving XML into Zip File";
                    currentInstallBackupRecord.Save();
                    MoveBackupXMLIntoZip(currentFilesBackupName);
                }

                progress.NumCompletedMinorSteps++;

                Console.WriteLine(progress.NumCompletedMinorSteps);

                progress.Result.Passed = true;

                // The WorkerProgress is handed back as the result in both outcomes, so the
                // completion handler reads Passed and Message from it.
                e.Result = progress;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                progress.Result.Passed = false;
                progress.Result.Message = ex.ToString();

                e.Result = progress;
            }
        }

        /// <summary>
        /// Sets the DorlavexRebates setting in the master database to True, inserting the row when
        /// it is missing. The database name sits inside brackets, so ']' is doubled before it
        /// replaces the placeholder.
        /// </summary>
        private void EnableRebatesOnMaster(string dorlavexMaster)
        {
            progress.StepMinor = $"Enabling Rebates on {AppDatabaseType.Master.UserFacingName()}";

            const string enableRebatesSql = @"use [" + @"<Dorlavex_Master>" + @"];
GO
IF NOT EXISTS (SELECT * FROM Setting WHERE Name = 'DorlavexRebates') BEGIN
INSERT INTO Setting(Name, Value) values ('DorlavexRebates', 'True')
END
ELSE
BEGIN
UPDATE Setting SET Value='True' where Name = 'DorlavexRebates'
END
GO
";

            var sqlToRun = enableRebatesSql.Replace(@"<Dorlavex_Master>", dorlavexMaster?.Replace("]", "]]"));

            SQLUtilities.RunSQL(DBConnectionDetails, sqlToRun);
        }

        /// <summary>
        /// When a CRM database is configured, turns on the DorlavexCRM setting in the master
        /// database. For a CRM database created in this run, it also turns on
        /// DorlavexCRM:BasicSecurity. One step is counted whether or not anything ran.
        /// </summary>
        private void IntegrateDorlavexCRM(string dorlavexMaster, string dorlavexCRM, bool isNewCRMDatabase)
        {
            if (!string.IsNullOrWhiteSpace(dorlavexCRM))
            {
                progress.StepMinor = $"Integrating {AppDatabaseType.Crm.UserFacingName()} database with EDA";

                const string integrateDorlavexCrmSql = @"use [" + @"<Dorlavex_Master>" + @"];
GO
IF NOT EXISTS (SELECT * FROM Setting WHERE Name = 'DorlavexCRM') BEGIN
INSERT INTO Setting(Name, Value) values ('DorlavexCRM', 'True')
END
ELSE
BEGIN
UPDATE Setting SET Value='True' where Name = 'DorlavexCRM'
END
GO
";

                const string createDorlavexCrmSecurityRecordSql = @"use [" + @"<Dorlavex_Master>" + @"];
GO
IF NOT EXISTS (SELECT * FROM Setting WHERE Name = 'DorlavexCRM:BasicSecurity') BEGIN
INSERT INTO Setting(Name, Value) values ('DorlavexCRM:BasicSecurity', 'True')
END
ELSE
BEGIN
UPDATE Setting SET Value='True' where Name = 'DorlavexCRM:BasicSecurity'
END
GO
";

                var sqlToRun = integrateDorlavexCrmSql.Replace(@"<Dorlavex_Master>", dorlavexMaster?.Replace("]", "]]"));
                SQLUtilities.RunSQL(DBConnectionDetails, sqlToRun);

                if (isNewCRMDatabase)
                {
                    sqlToRun = createDorlavexCrmSecurityRecordSql.Replace(@"<Dorlavex_Master>", dorlavexMaster?.Replace("]", "]]"));
                    SQLUtilities.RunSQL(DBConnectionDetails, sqlToRun);
                }
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Fills the tokens of the LDAP script resource with the master database name and the
        /// existing LDAP connection string, user and password, then runs the script against the
        /// server. A null value removes its token from the script, since Replace treats a null
        /// replacement as empty.
        /// </summary>
        private void MigrateLDAPDetails(string dorlavexMaster, WebConfigDetails existingWebConfigDetails)
        {
            progress.StepMinor = $"Migrating LDAP connection details to {AppDatabaseType.Master.UserFacingName()}";

            var sqlToRun = Resources.LDAPSQL;

            sqlToRun = sqlToRun.Replace(@"DORLAVEX_MASTER", dorlavexMaster);
            sqlToRun = sqlToRun.Replace(@"CONNECTION_STRING", existingWebConfigDetails.LDAPConnectionString);
            sqlToRun = sqlToRun.Replace(@"USERNAME", existingWebConfigDetails.LDAPUsername);
            sqlToRun = sqlToRun.Replace(@"PASSWORD", existingWebConfigDetails.LDAPPassword);

            SQLUtilities.RunSQL(DBConnectionDetails, sqlToRun);
        }

        /// <summary>
        /// Restores a backup over the destination database, which defaults to the backed-up
        /// database's own name. The data and log files move into the recorded data directory under
        /// the destination's name: restoring A's backup as B writes B.mdf and B.ldf there, so they
        /// do not clash with A's files. REPLACE lets the restore overwrite an existing database.
        /// </summary>
        private void RestoreDatabase(DorlavexBackupRecord.DatabaseRecord dbBackupRecord, string destinationDatabase = null)
        {
            if (string.IsNullOrWhiteSpace(destinationDatabase))
                destinationDatabase = dbBackupRecord.DatabaseName;

            var destinationIdentifier = destinationDatabase?.Replace("]", "]]");
            var destinationLiteral = destinationDatabase?.Replace("'", "''");
            var dataFilesPath = dbBackupRecord.DataFilesPath?.Replace("'", "''");

            using (var sqlConnection = SQLUtilities.GetSQLConnection(DBConnectionDetails))
            {
                // Single-user mode with rollback immediate ends other sessions so the restore can
                // take the database. The command fails when the database does not exist yet, and
                // that failure is ignored.
                var sql = $@"alter database [{destinationIdentifier}] set single_user with rollback immediate";
                var cmdMaster = new SqlCommand(sql, sqlConnection);
                try
                {
                    cmdMaster.ExecuteNonQuery();
                }
                catch (Exception)
                {  // We don't care if this is the first time this application has backed up this database
                }

                // MdfFile and LdfFile hold logical file names from sysfiles, which is what MOVE
                // expects. No client timeout is set, because a restore can run for a long time.
                sql = $@"restore database [{destinationIdentifier}] from disk = '{dbBackupRecord.BackupFilename?.Replace("'", "''")}' with move '{dbBackupRecord.MdfFile?.Replace("'", "''")}' to '{dataFilesPath}\{destinationLiteral}.mdf', move '{dbBackupRecord.LdfFile?.Replace("'", "''")}' to '{dataFilesPath}\{destinationLiteral}.ldf', REPLACE";
                cmdMaster = new SqlCommand(sql, sqlConnection)
                                {
                                    CommandTimeout = 0
                                };
                cmdMaster.ExecuteNonQuery();

                // Other connections are allowed again only once the restore has succeeded.
                sql = $@"alter database [{destinationIdentifier}] set multi_user";
                cmdMaster = new SqlCommand(sql, sqlConnection);
                cmdMaster.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Starts the pool only from a stopped or stopping state and counts no step.
        /// </summary>
        private void StartApplicationPool(ApplicationPool applicationPool)
        {
            if (applicationPool.State == ObjectState.Stopped || applicationPool.State == ObjectState.Stopping)
            {
                progress.StepMinor = @"Starting application pool";
                applicationPool.Start();
            }
        }

        /// <summary>
        /// Stops the pool only when it is started or starting, and counts one step in every case.
        /// </summary>
        private void StopApplicationPool(ApplicationPool applicationPool)
        {
            if (applicationPool.State == ObjectState.Started || applicationPool.State == ObjectState.Starting)
            {
                progress.StepMinor = @"Stopping application pool";
                applicationPool.Stop();
            }

            progress.NumCompletedMinorSteps++;
        }

        /// <summary>
        /// Restores the deployment described by BackupRecord, which LoadBackupRecord must have set.
        /// It first backs up the current files and databases into a new record, so the restore
        /// itself can be rolled back the same way. Files are archived and replaced from the backup
        /// zip while the pool is stopped. Then each recorded database is backed up and restored,
        /// and the new record is packed into its own zip. As in InstallWork, a failure ends the run
        /// with a failed Result.
        /// </summary>
        private void RestoreWork(object sender, DoWorkEventArgs e)
        {
            progress = new WorkerProgress(RestoreWorker, "Restore");
            try
            {
                currentInstallBackupRecord = new DorlavexBackupRecord(DateTime.Now) { DBServer = BackupRecord.DBServer, FilesLocationPath = BackupRecord.FilesLocationPath, IISApplicationPath = BackupRecord.IISApplicationPath, IISSite = BackupRecord.IISSite };

                progress.StepMajor = @"Restoring Files";

                var currentFilesBackupName =
                    $"EDABackup+{BackupRecord.IISSite}{(BackupRecord.IISApplicationPath == "/" ? "" : BackupRecord.IISApplicationPath.Replace("/", "+"))}+{currentInstallBackupRecord.InstallDateTime.ToString("yyyyMMddHHmmss")}.zip";

                // When the record has no file archive, the file steps are skipped and counted as
                // four.
                if (!string.IsNullOrWhiteSpace(BackupRecord.ApplicationFilesZipFilename))
                {
                    ApplicationPool applicationPool = null;

                    // The pool is stopped only when the recorded site, application and pool all
                    // still exist; otherwise the files are replaced with no pool change.
                    if (!string.IsNullOrWhiteSpace(BackupRecord.IISSite) && !string.IsNullOrWhiteSpace(BackupRecord.IISApplicationPath))
                    {
                        // Stop the application pool if applicable
                        var site = GetSites().SingleOrDefault(s => s.Name == BackupRecord.IISSite);
                        if (site != null)
                        {
                            var application = site.Applications.SingleOrDefault(a => a.Path == BackupRecord.IISApplicationPath);
                            if (application != null)
                            {
                                applicationPool =
                                    GetApplicationPools().SingleOrDefault(ap => ap.Name == application.ApplicationPoolName);
                                if (applicationPool != null)
                                    StopApplicationPool(applicationPool);
                            }
                        }
                    }

                    var directory = GetExistingOrCreateDirectory(BackupRecord.FilesLocationPath);

                    // Nothing is excluded here, so the whole directory is emptied before the
                    // backed-up files are extracted.
                    ArchiveAndDeleteExistingDirectory(directory, currentFilesBackupName);

                    ExtractZipFile(directory, BackupRecord.ApplicationFilesZipFilename);

                    if (applicationPool != null)
                        StartApplicationPool(applicationPool);
                }
                else
                {
                    progress.NumCompletedMinorSteps += 4;
                }

                // Configure SQL Server
                progress.StepMajor = @"Configuring SQL Server";

                // The current copies of the recorded databases are backed up before any restore,
                // but only those listed in ExistingDatabaseNames, so LoadExistingDatabaseNames
                // must already have run.
                if (BackupRecord.DorlavexMasterBackupRecord != null)
                    BackupAppDatabaseStep(AppDatabaseType.Master, BackupRecord.DorlavexMasterBackupRecord.DatabaseName);
                else
                    progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexSyncBackupRecord != null)
                    BackupAppDatabaseStep(AppDatabaseType.Sync, BackupRecord.DorlavexSyncBackupRecord.DatabaseName);
                else
                    progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexCRMBackupRecord != null)
                    BackupAppDatabaseStep(AppDatabaseType.Crm, BackupRecord.DorlavexCRMBackupRecord.DatabaseName);
                else
                    progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexRebatesBackupRecord != null)
                    BackupAppDatabaseStep(AppDatabaseType.Rebates, BackupRecord.DorlavexRebatesBackupRecord.DatabaseName);
                else
                    progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexMasterBackupRecord != null)
                {
                    progress.StepMinor = $"Restoring {AppDatabaseType.Master.UserFacingName()} Database";
                    RestoreDatabase(BackupRecord.DorlavexMasterBackupRecord);
                }

                progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexSyncBackupRecord != null)
                {
                    progress.StepMinor = $"Restoring {AppDatabaseType.Sync.UserFacingName()} Database";
                    RestoreDatabase(BackupRecord.DorlavexSyncBackupRecord);
                }

                progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexCRMBackupRecord != null)
                {
                    progress.StepMinor = $"Restoring {AppDatabaseType.Crm.UserFacingName()} Database";
                    RestoreDatabase(BackupRecord.DorlavexCRMBackupRecord);
                }

                progress.NumCompletedMinorSteps++;

                if (BackupRecord.DorlavexRebatesBackupRecord != null)
                {
                    progress.StepMinor = $"Restoring {AppDatabaseType.Rebates.UserFacingName()} Database";
                    RestoreDatabase(BackupRecord.DorlavexRebatesBackupRecord);
                }

                progress.NumCompletedMinorSteps++;

                // Unlike the install check, this one also counts Sync and Rebates backups when
                // deciding whether there is anything to pack.
                if (!(string.IsNullOrWhiteSpace(currentInstallBackupRecord.ApplicationFilesZipFilename) &&
                      currentInstallBackupRecord.DorlavexMasterBackupRecord == null &&
                      currentInstallBackupRecord.DorlavexSyncBackupRecord == null) ||
                    currentInstallBackupRecord.DorlavexCRMBackupRecord != null ||
                    currentInstallBackupRecord.DorlavexRebatesBackupRecord != null)
                {
                    progress.StepMajor = @"Finalising New Backup";

                    //If we actually backed something up

                    progress.StepMinor = @"Moving XML into Zip File";
                    currentInstallBackupRecord.Save();
                    MoveBackupXMLIntoZip(currentFilesBackupName);
                }

                progress.NumCompletedMinorSteps++;

                // Forces progress to 100% whatever the counted steps added up to.
                progress.NumCompletedMinorSteps = progress.NumMinorSteps;

                Console.WriteLine(progress.NumCompletedMinorSteps);

                progress.Result.Passed = true;

                e.Result = progress;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                progress.Result.Passed = false;
                progress.Result.Message = ex.ToString();

                e.Result = progress;
            }
        }


        //Internal Class/Structs
        public class DorlavexBackupRecord
        {
            // Constructors
            public DorlavexBackupRecord()
            {
                // A fresh record is stamped with the current time and record format 2.
                InstallDateTime = DateTime.Now;
                Version = 2;
            }

            public DorlavexBackupRecord(DateTime dateTime)
            {
                // Lets a worker stamp the record with its own start time, which also names that
                // run's backup zip.
                InstallDateTime = dateTime;
                Version = 2;
            }

            /// <summary>
            /// Loads a record previously saved to an XML file; Version then comes from the file.
            /// </summary>
            public DorlavexBackupRecord(string filePath)
            {
                using (var streamReader = new StreamReader(filePath))
                    LoadValuesFromReader(streamReader);
            }


            // Properties
            public string ApplicationFilesZipFilename { get; set; }
            public string DBServer { get; set; }
            public string FilesLocationPath { get; set; }
            public string IISApplicationPath { get; set; }
            public string IISSite { get; set; }
            /// <summary>
            /// Time of the run that created the record; in yyyyMMddHHmmss form it names the backup
            /// zip.
            /// </summary>
            public DateTime InstallDateTime { get; set; }
            /// <summary>
            /// Null when that database was not backed up. Restore and both pack checks test these
            /// for null.
            /// </summary>
            public DatabaseRecord DorlavexCRMBackupRecord { get; set; }
            public DatabaseRecord DorlavexMasterBackupRecord { get; set; }
            public DatabaseRecord DorlavexRebatesBackupRecord { get; set; }
            public DatabaseRecord DorlavexSyncBackupRecord { get; set; }
            public int Version { get; set; }

            // Methods
            public void LoadValuesFromReader(StreamReader reader)
            {
                // XmlSerializer builds a new object, so each property is copied onto this
                // instance. A property added to the class must also be copied here, or it is lost
                // on load.
                var serializer = new XmlSerializer(GetType());
                var deserialized = (DorlavexBackupRecord)serializer.Deserialize(reader);
                ApplicationFilesZipFilename = deserialized.ApplicationFilesZipFilename;
                DBServer = deserialized.DBServer;
                FilesLocationPath = deserialized.FilesLocationPath;
                IISSite = deserialized.IISSite;
                IISApplicationPath = deserialized.IISApplicationPath;
                InstallDateTime = deserialized.InstallDateTime;
                DorlavexMasterBackupRecord = deserialized.DorlavexMasterBackupRecord;
                DorlavexSyncBackupRecord = deserialized.DorlavexSyncBackupRecord;
                DorlavexCRMBackupRecord = deserialized.DorlavexCRMBackupRecord;
                DorlavexRebatesBackupRecord = deserialized.DorlavexRebatesBackupRecord;
                Version = deserialized.Version;
            }

            public void Save()
            {
                // Written to BackupRecord.xml by relative path, replacing any earlier file, so
                // each save holds the whole current record.
                using (var streamWriter = new StreamWriter(@"BackupRecord.xml", false))
                {
                    var serializer = new XmlSerializer(GetType());
                    serializer.Serialize(streamWriter, this);
                }
            }

            // Classes
            public class DatabaseRecord
            {
                /// <summary>
                /// Backup file name passed unchanged to both BACKUP and RESTORE.
                /// </summary>
                public string BackupFilename { get; set; }
                public string DatabaseName { get; set; }
                /// <summary>
                /// Server-side directory of the data file; a restore places the new data and log
                /// files there.
                /// </summary>
                public string DataFilesPath { get; set; }
                /// <summary>
                /// Logical name of the log file, used by MOVE on restore.
                /// </summary>
                public string LdfFile { get; set; }
                /// <summary>
                /// Logical name of the data file, used by MOVE on restore.
                /// </summary>
                public string MdfFile { get; set; }
            }
        }

        /// <summary>
        /// Outcome of a credential check or a worker run: Passed tells whether it succeeded, and
        /// Message carries the reason or the exception text.
        /// </summary>
        public class Result
        {
            // Properties

            public string Message { get; set; }
            public bool Passed { get; set; }
            public bool Warning { get; set; }
        }

        /// <summary>
        /// Where and how the web application is installed. ApplicationPath is the IIS path, such as
        /// "/" or "/api". IsParallelUpgrade makes InstallWork copy the existing databases under the
        /// new names instead of upgrading them in place.
        /// </summary>
        public class WebApplicationDetails
        {
            // Fields
            public string ApplicationPath;
            public string ApplicationPool;
            public string FilesLocation;
            public bool IsNewApplication = true;
            public bool IsParallelUpgrade = false;
            public string PortNumber;
            public string SiteName;
            public string SitePhysicalPath;
        }

        /// <summary>
        /// Progress shared between a worker and its ProgressChanged handler. Every change to the
        /// count or step texts calls ReportProgress and passes this same object as user state, so
        /// the handler sees its current values.
        /// </summary>
        public class WorkerProgress
        {
            // Fields
            private readonly BackgroundWorker worker;

            private int _NumCompletedMinorSteps;

            private string _StepMajor;
            private string _StepMinor;
            private string _Warning;

            // Constructors
            public WorkerProgress(BackgroundWorker _worker, string processName)
            {
                worker = _worker;
                NumCompletedMinorSteps = 0;
                // 11 minor steps in total for "Restore", 22 for any other name.
                NumMinorSteps = processName == @"Restore" ? 11 : 22;

                Result = new Result();
            }


            // Properties
            public int NumCompletedMinorSteps
            {
                get
                {
                    return _NumCompletedMinorSteps;
                }
                set
                {
                    _NumCompletedMinorSteps = value;
                    // Setting the count reports at once, so each ++ on the property sends one
                    // update.
                    ReportProgress();
                }
            }
            public int NumMinorSteps { get; set; }
            /// <summary>
            /// Completed steps as a whole-number percentage of the total, truncated: 7 of 22 gives
            /// 31. It goes above 100 if more steps are counted than the total.
            /// </summary>
            public int PercentageComplete
            {
                get
                {
                    return (int)((NumCompletedMinorSteps / (double)NumMinorSteps) * 100);
                }
            }
            public Result Result { get; set; }
            public string StepMajor
            {
                get
                {
                    return _StepMajor;
                }
                set
                {
                    _StepMajor = value;
                    ReportProgress();
                }
            }
            public string StepMinor
            {
                get
                {
                    return _StepMinor;
                }
                set
                {
                    _StepMinor = value;
                    Console.WriteLine(value);
                    ReportProgress();
                    // Each new minor step text is also written to the console, and the worker
                    // thread pauses half a second, so every message stays visible for at least
                    // that long and each step adds that delay to a run.
                    Thread.Sleep(500);
                }
            }
            public string Warning
            {
                get
                {
                    return _Warning;
                }
                set
                {
                    _Warning = value;
                    ReportProgress();
                }
            }

            // Methods

            public void ReportProgress()
            {
                // Raises ProgressChanged with the percentage and this object. BackgroundWorker
                // throws here if it was created without WorkerReportsProgress.
                worker.ReportProgress(PercentageComplete, this);
            }
        }

        /// <summary>
        /// Expands environment variables in the path and treats a missing directory the same as an
        /// empty one.
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            return !Directory.Exists(path) || !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Deletes the directory's files and subfolders but keeps the directory itself, skipping
        /// entries whose FullName equals an excluded entry's. The comparison is an ordinal,
        /// case-sensitive string match, so exclusions must be built the same way as the paths that
        /// GetFiles and GetDirectories return.
        /// </summary>
        private static void DeleteContents(DirectoryInfo directory, List<FileSystemInfo> excluding = null)
        {
            if (excluding == null)
                excluding = new List<FileSystemInfo>();

            foreach (var file in directory.GetFiles())
            {
                if (excluding.Any(ef => ef.FullName == file.FullName))
                {
                    continue;
                }

                file.Delete();
            }

            foreach (var subDirectory in directory.GetDirectories())
            {
                if (excluding.Any(ef => ef.FullName == subDirectory.FullName))
                {
                    continue;
                }

                // Each remaining subfolder is emptied by this recursive call before the loop below
                // removes it.
                DeleteContents(subDirectory, excluding);
            }

            foreach (var subDirectory in directory.GetDirectories())
            {
                if (excluding.Any(ef => ef.FullName == subDirectory.FullName))
                {
                    continue;
                }

                // Delete(true) removes the subfolder with anything still inside it.
                subDirectory.Delete(true);
            }
        }
    }
}
