/*
 * Renders the Environment view through ViewRendering.Render, once with connection details and once
 * without. Each time the master is the model, and view data carries the licence text and three
 * connection-string builders. The resulting HTML is checked as plain text.
 */
using System.Data.SqlClient;
using Dorlavex.Models.Master;
using Xunit;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// The administration Environment page as HomeController.Environment hands it over (the master, the licence usage
    /// it words, the connection strings and whether they may be shown), rendered from the map with its area's
    /// view-start and layout.
    /// </summary>
    public class AdministrationViewsTests
    {
        /// <summary>
        /// The builders include credentials on purpose, so the first test can show that the page
        /// writes only each connection's server and database name.
        /// </summary>
        private static string RenderEnvironment(bool showConnectionDetails) =>
            ViewRendering.Render("~/Areas/Administration/Views/Home/Environment.cshtml",
                () => new DorlavexMaster("Data Source=127.0.0.1;Initial Catalog=DorlavexMaster"),
                viewData =>
                {
                    viewData["LicenceUsage"] = "Full: 3/10, Viewer: 1/5";
                    viewData["ShowConnectionDetails"] = showConnectionDetails;
                    viewData["MasterConnectionString"] = new SqlConnectionStringBuilder("Data Source=127.0.0.1;Initial Catalog=DorlavexMaster;User ID=sa;Password=Secret-1");
                    viewData["CRMConnectionString"] = new SqlConnectionStringBuilder("Data Source=127.0.0.1;Initial Catalog=DorlavexCRM;User ID=sa;Password=Secret-1");
                    viewData["SyncConnectionString"] = new SqlConnectionStringBuilder("Data Source=127.0.0.1;Initial Catalog=DorlavexSync;User ID=sa;Password=Secret-1");
                },
                controller: "Home", area: "Administration");

        [Fact]
        public void Environment_shows_the_licence_usage_and_each_connections_server_and_database_but_no_credentials()
        {
            var html = RenderEnvironment(showConnectionDetails: true);

            Assert.Contains("<title>Environment</title>", html);
            Assert.Contains("<td>Full: 3/10, Viewer: 1/5</td>", html);
            Assert.Contains("<td>127.0.0.1</td><td>DorlavexMaster</td>", html);
            Assert.Contains("<td>127.0.0.1</td><td>DorlavexCRM</td>", html);
            Assert.Contains("<td>127.0.0.1</td><td>DorlavexSync</td>", html);
            // No credential text may reach the page, even though each builder holds some.
            Assert.DoesNotContain("Secret-1", html);
        }

        [Fact]
        public void Environment_hides_the_connections_when_the_action_does_not_show_them()
        {
            var html = RenderEnvironment(showConnectionDetails: false);

            Assert.Contains("<td>Full: 3/10, Viewer: 1/5</td>", html);
            // When details are hidden no server cell appears at all, while the licence usage still
            // does.
            Assert.DoesNotContain("<td>127.0.0.1</td>", html);
        }
    }
}
