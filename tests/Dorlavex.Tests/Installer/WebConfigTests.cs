using System;
using System.Data.SqlClient;
using System.IO;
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
        private readonly string root = Path.Combine(Path.GetTempPath(), "q001w-" + Guid.NewGuid().ToString("N"));

        public WebConfigTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void The_web_application_reads_the_connection_strings_the_installer_writes()
        {
            WebConfigUtilities.CreateWebConfig(new DirectoryInfo(root), new WebConfigDetails
            {
                DBServerName = "127.0.0.1",
                DBUsername = "eda",
                DBPassword = "p;w'd",
                DorlavexMasterName = "Master1",
                DorlavexSyncName = "Sync1",
                CRMDatabaseName = "CRM1",
                DorlavexRebatesName = "Rebates1"
            });

            var domain = AppDomain.CreateDomain("site", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(root, WebConfigUtilities.WebConfigFileName)
            });
            try
            {
                domain.DoCallBack(ReadThroughTheWebApplication);

                var master = new SqlConnectionStringBuilder((string)domain.GetData("master"));
                Assert.Equal("127.0.0.1", master.DataSource);
                Assert.Equal("Master1", master.InitialCatalog);
                Assert.Equal("eda", master.UserID);
                Assert.Equal("p;w'd", master.Password);
                Assert.False(master.IntegratedSecurity);
                Assert.Equal("Sync1", new SqlConnectionStringBuilder((string)domain.GetData("sync")).InitialCatalog);
                Assert.Equal("CRM1", new SqlConnectionStringBuilder((string)domain.GetData("crm")).InitialCatalog);
                Assert.Equal("Rebates1", new SqlConnectionStringBuilder((string)domain.GetData("rebates")).InitialCatalog);
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            // And the installer reads its own file back, for the next upgrade.
            var loaded = WebConfigUtilities.LoadWebConfigDetails(root);
            Assert.Equal("Master1", loaded.DorlavexMasterName);
            Assert.Equal("p;w'd", loaded.DBPassword);
            Assert.Equal("Rebates1", loaded.DorlavexRebatesName);
        }

        private static void ReadThroughTheWebApplication()
        {
            var provider = new WebConfigConnectionStringProvider();
            AppDomain.CurrentDomain.SetData("master", provider.MasterConnectionString);
            AppDomain.CurrentDomain.SetData("sync", provider.SyncConnectionString);
            AppDomain.CurrentDomain.SetData("crm", provider.CRMConnectionString);
            AppDomain.CurrentDomain.SetData("rebates", provider.RebatesConnectionString);
        }
    }
}
