/*
 * Renders the home page from a master object built in memory, then the language-resources script
 * under a chosen culture, checking the links on the page and the JSON the script writes.
 */
using System.Threading;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Newtonsoft.Json;
using Shared.Extensions;
using Xunit;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// The home page and the language-resources script, as HomeController renders them, from the map.
    /// </summary>
    public class MainViewsTests
    {
        [Fact]
        public void Home_page_lists_the_users_databases_dashboards_and_favourites_with_links_that_open_them()
        {
            // The master (an EF context) is made outside the request: EF reads its settings once, from the test's configuration.
            var database = new Dorlavex.Models.Master.Database { ID = 7, Name = "Sales", DisplayName = "Sales data" };
            var user = new User { ID = 1, Username = "ann" };
            user.UserDatabases.Add(new UserDatabase { DatabaseID = 7, Database = database, User = user });
            user.Dashboards.Add(new Dashboard { ID = 3, Name = "Monthly sales" });
            user.Favourites.Add(new Favourite { ID = 5, Name = "Top customers", DatabaseID = 7, Database = database });
            // The view reads everything from the master's User, so each link checked below comes
            // from these collections.
            var master = new DorlavexMaster { User = user };

            var html = ViewRendering.Render("~/Views/Home/Index.cshtml", () => master,
                viewData =>
                {
                    viewData["Type"] = "home";
                    viewData["Title"] = Language.Home;
                    viewData["Head"] = string.Empty;
                    viewData["Body"] = string.Empty;
                });

            Assert.Contains("<title>" + Language.Home + "</title>", html);
            // The database link shows DisplayName as its text and uses ID 7 in its path; Name does
            // not appear.
            Assert.Contains("<a href=\"/Query/Database/7\">Sales data</a>", html);
            Assert.Contains("<a href=\"/Dashboard/Index/3\">Monthly sales</a>", html);
            Assert.Contains("<a href=\"/Query/Favourite/5\">Top customers</a>", html);
        }

        [Fact]
        public void Language_resources_script_holds_the_strings_of_the_culture_asked_for()
        {
            // The thread cultures are saved here and restored in finally, because
            // SetCurrentThreadCulture changes them for whatever runs next on this thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                LanguageHelper.SetCurrentThreadCulture("en-US");

                var script = ViewRendering.Render("~/Views/Home/_Resources.cshtml");

                Assert.StartsWith("var _RESOURCES={", script);
                // The expected value is serialised as JSON, so any quotes or escapes in the
                // resource match the way the script writes it.
                Assert.Contains("\"Home\":" + JsonConvert.SerializeObject(Language.Home), script);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
