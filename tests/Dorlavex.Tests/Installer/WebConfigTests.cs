/*
 * Writes a Web.config with the installer utility into a temporary directory for each test, then
 * reads its connection strings back in two ways: through the web application's provider, and
 * through the installer's own loader. For the provider, ReadInTheSite creates a second application
 * domain whose configuration file is the written Web.config. It runs ReadThroughTheWebApplication
 * inside that domain, which stores each string with SetData, and the test side collects them with
 * GetData before unloading the domain. The constructor creates the directory and Dispose deletes
 * it, so each test starts from an empty folder.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Linq;
using Dorlavex.App;
using TelsaTra.Controller;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    /// <summary>
    /// The Web.config the installer writes is read by the web application's connection-string provider (013), run in
    /// an application domain whose configuration file is that Web.config, as the site's own is.
    /// </summary>
    public class WebConfigTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps tests from sharing a directory, because xUnit builds
        /// one instance per test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "q001w-" + Guid.NewGuid().ToString("N"));

        public WebConfigTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            // The recursive flag removes the written Web.config together with the directory;
            // without it, deleting a non-empty directory throws.
            Directory.Delete(root, true);
        }

        [Fact]
        public void The_web_application_reads_the_connection_strings_the_installer_writes()
        {
            WebConfigUtilities.CreateWebConfig(new DirectoryInfo(root), Details("CRM1"));

            var site = ReadInTheSite();
            // The password "p;w'd" holds a semicolon and a quote. Getting it back intact through
            // SqlConnectionStringBuilder shows it was escaped as connection-string syntax needs;
            // written bare, the semicolon would end the value at "p".
            var master = new SqlConnectionStringBuilder(site["master"]);
            Assert.Equal("127.0.0.1", master.DataSource);
            Assert.Equal("Master1", master.InitialCatalog);
            Assert.Equal("eda", master.UserID);
            Assert.Equal("p;w'd", master.Password);
            // False means the string carries a SQL login, the user and password above, rather than
            // Windows authentication.
            Assert.False(master.IntegratedSecurity);
            // For the other three strings only the catalogue is checked, which is enough to show
            // that each database name reached its own entry.
            Assert.Equal("Sync1", new SqlConnectionStringBuilder(site["sync"]).InitialCatalog);
            Assert.Equal("CRM1", new SqlConnectionStringBuilder(site["crm"]).InitialCatalog);
            Assert.Equal("Rebates1", new SqlConnectionStringBuilder(site["rebates"]).InitialCatalog);

            // And the installer reads its own file back, for the next upgrade.
            var loaded = WebConfigUtilities.LoadWebConfigDetails(root);
            Assert.Equal("Master1", loaded.DorlavexMasterName);
            Assert.Equal("p;w'd", loaded.DBPassword);
            Assert.Equal("Rebates1", loaded.DorlavexRebatesName);
        }

        [Fact]
        public void Encrypted_credentials_are_written_protected_and_read_back()
        {
            var details = Details("CRM1");
            details.DBCredentialsAreEncrypted = true;
            WebConfigUtilities.CreateWebConfig(new DirectoryInfo(root), details);

            var path = Path.Combine(root, WebConfigUtilities.WebConfigFileName);
            // The raw XML is read without the configuration system, so the attribute shows the
            // connectionStrings section was written in protected form.
            Assert.NotNull(XDocument.Load(path).Root.Element("connectionStrings").Attribute("configProtectionProvider"));
            // No plain database name in the file text means the names exist only inside the
            // encrypted payload.
            Assert.DoesNotContain("Master1", File.ReadAllText(path));
            // This decryption happens in the other domain, which maps the algorithm itself first.
            Assert.Equal("p;w'd", new SqlConnectionStringBuilder(ReadInTheSite()["master"]).Password);

            // The algorithm mapping is static state of this domain, and the one made inside the
            // site domain does not carry over. It must therefore be made here before the
            // installer's loader decrypts.
            MapXmlEncryptionAlgorithm();
            var loaded = WebConfigUtilities.LoadWebConfigDetails(root);
            Assert.True(loaded.DBCredentialsAreEncrypted);
            Assert.Equal("Master1", loaded.DorlavexMasterName);
            Assert.Equal("p;w'd", loaded.DBPassword);
        }

        [Fact]
        public void A_blank_CRM_name_still_leaves_an_entry_the_web_application_reads()
        {
            // An empty CRM name still has to produce a crm entry; its data source being the server
            // shows the entry was written with the rest of the details.
            WebConfigUtilities.CreateWebConfig(new DirectoryInfo(root), Details(""));

            Assert.Equal("127.0.0.1", new SqlConnectionStringBuilder(ReadInTheSite()["crm"]).DataSource);
        }

        private static WebConfigDetails Details(string crmName)
        {
            return new WebConfigDetails
            {
                DBServerName = "127.0.0.1",
                DBUsername = "eda",
                DBPassword = "p;w'd",
                DorlavexMasterName = "Master1",
                DorlavexSyncName = "Sync1",
                CRMDatabaseName = crmName,
                DorlavexRebatesName = "Rebates1"
            };
        }

        /// <summary>
        /// The four connection strings as 013's provider gives them in a domain whose configuration file is the
        /// written web.config.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> ReadInTheSite()
        {
            // The same ApplicationBase lets the new domain load this test's assemblies.
            // ConfigurationFile makes configuration reads there see the written Web.config, as the
            // site's own process would.
            var domain = AppDomain.CreateDomain("site", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(root, WebConfigUtilities.WebConfigFileName)
            });
            try
            {
                // DoCallBack is given a static method, so no instance state has to cross domains.
                // Results come back only through the domain's data slots.
                domain.DoCallBack(ReadThroughTheWebApplication);
                var values = new System.Collections.Generic.Dictionary<string, string>();
                foreach (var key in new[] { "master", "sync", "crm", "rebates" })
                    values[key] = (string)domain.GetData(key);
                return values;
            }
            finally
            {
                // Unloading in finally releases the domain even when the callback or a cast
                // throws.
                AppDomain.Unload(domain);
            }
        }

        private static void ReadThroughTheWebApplication()
        {
            // This runs inside the site domain, where the mapping made in the test domain does not
            // apply.
            MapXmlEncryptionAlgorithm();
            var provider = new WebConfigConnectionStringProvider();
            AppDomain.CurrentDomain.SetData("master", provider.MasterConnectionString);
            AppDomain.CurrentDomain.SetData("sync", provider.SyncConnectionString);
            AppDomain.CurrentDomain.SetData("crm", provider.CRMConnectionString);
            AppDomain.CurrentDomain.SetData("rebates", provider.RebatesConnectionString);
        }

        /// <summary>
        /// Mono 6.8's CryptoConfig has no name for the AES of XML encryption, which its RSA protected-configuration
        /// provider encrypts with, so Mono decrypts no protected section; the .NET Framework maps that name itself.
        /// </summary>
        private static void MapXmlEncryptionAlgorithm()
        {
            // Maps the XML encryption AES-256-CBC identifier to RijndaelManaged, so CryptoConfig
            // can create the cipher the protected section names.
            CryptoConfig.AddAlgorithm(typeof(RijndaelManaged), "http://www.w3.org/2001/04/xmlenc#aes256-cbc");
        }
    }
}
