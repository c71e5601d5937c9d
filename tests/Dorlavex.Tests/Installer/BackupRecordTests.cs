/*
 * Checks that a backup record saved to BackupRecord.xml and zipped under the restore list's naming
 * is loaded back by Configuration.LoadBackupRecord with every field intact. Each test instance
 * gets its own temporary folder, created in the constructor and deleted with its contents in
 * Dispose. The zip sits in the application base directory instead, so it is deleted separately.
 */
using System;
using System.IO;
using Ionic.Zip;
using TelsaTra.Controller;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    public class BackupRecordTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "q001b-" + Guid.NewGuid().ToString("N"));

        public BackupRecordTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void A_saved_backup_record_is_read_back_whole_with_its_rebates_backup()
        {
            // A random site name keeps the zip name, which is built from the site and the stamp,
            // distinct between runs.
            var site = "Site" + Guid.NewGuid().ToString("N");
            var stamp = new DateTime(2026, 1, 2, 3, 4, 5);
            var record = new Configuration.DorlavexBackupRecord(stamp)
            {
                DBServer = "127.0.0.1",
                FilesLocationPath = "C:\\Sites\\EDA",
                IISSite = site,
                IISApplicationPath = "/",
                ApplicationFilesZipFilename = "files.zip",
                DorlavexMasterBackupRecord = Database("Master1"),
                DorlavexSyncBackupRecord = Database("Sync1"),
                DorlavexCRMBackupRecord = Database("CRM1"),
                DorlavexRebatesBackupRecord = Database("Rebates1")
            };
            // The zip the restore list offers, named as InstallWork names it, with the record InstallWork saved in it,
            // where LoadBackupRecord looks (the base directory ends in a separator on Windows, not in this test host).
            var zipPath = AppDomain.CurrentDomain.BaseDirectory + "EDABackup+" + site + "+" + stamp.ToString("yyyyMMddHHmmss") + ".zip";
            // Save writes BackupRecord.xml by a relative name, so the current directory is moved
            // into the temporary folder, and finally restores it for whatever runs next.
            var currentDirectory = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = root;
                record.Save();
                var saved = File.ReadAllText("BackupRecord.xml");
                using (var zip = new ZipFile())
                {
                    zip.AddFile(Path.Combine(root, "BackupRecord.xml"), "");
                    zip.Save(zipPath);
                }

                // InstallTypePage's restore choice.
                var config = Configuration.Instance;
                // LoadBackupRecord receives the same site and stamp that form the zip name, with
                // the site followed by a slash and the stamp in a dashed, second-precision form.
                config.LoadBackupRecord(site + "/", stamp.ToString("yyyy-MM-dd HH:mm:ss"));

                Assert.Equal("Rebates1", config.BackupRecord.DorlavexRebatesBackupRecord.DatabaseName);
                config.BackupRecord.Save();
                // Saving the loaded record again and comparing the whole file with the first save
                // shows every field came through, not only the rebates database.
                Assert.Equal(saved, File.ReadAllText("BackupRecord.xml"));
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
                File.Delete(zipPath);
            }
        }

        /// <summary>
        /// File names derive from the given name, so the four database entries differ from one
        /// another.
        /// </summary>
        private static Configuration.DorlavexBackupRecord.DatabaseRecord Database(string name)
        {
            return new Configuration.DorlavexBackupRecord.DatabaseRecord
            {
                DatabaseName = name,
                BackupFilename = name + "_2026010230405.bak",
                DataFilesPath = "D:\\Data",
                MdfFile = name,
                LdfFile = name + "_log"
            };
        }
    }
}
