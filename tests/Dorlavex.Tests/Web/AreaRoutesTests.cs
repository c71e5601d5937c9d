/*
 * Builds one route table from five area registrations and resolves app-relative URLs against it
 * through minimal request stubs. For each case it checks the area data token, the controller, the
 * action and one extra value. A second theory lists URLs that no area route accepts, for which
 * GetRouteData returns null.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dorlavex.Areas.Administration;
using Dorlavex.Areas.CRM;
using Dorlavex.Areas.FS;
using Dorlavex.Areas.ItemUpload;
using Dorlavex.Areas.Rebates;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The routes the area registrations add: which area, controller and action a URL reaches.
    /// </summary>
    public class AreaRoutesTests
    {
        /// <summary>
        /// Route matching here reads only the app-relative path and PathInfo, so only these two
        /// members are overridden. Every other member keeps HttpRequestBase's
        /// NotImplementedException.
        /// </summary>
        private sealed class Request : HttpRequestBase
        {
            private readonly string _path;
            public Request(string path) { _path = path; }
            public override string AppRelativeCurrentExecutionFilePath => _path;
            public override string PathInfo => "";
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpRequestBase _request;
            public Context(string path) { _request = new Request(path); }
            public override HttpRequestBase Request => _request;
        }

        /// <summary>
        /// All registrations add to one shared collection in the listed order. GetRouteData returns
        /// the first route that matches, so the order of the areas and of their routes decides
        /// which route takes a URL.
        /// </summary>
        private static RouteCollection AreaRoutes()
        {
            var routes = new RouteCollection();
            foreach (AreaRegistration area in new AreaRegistration[]
                { new AdministrationAreaRegistration(), new CRMAreaRegistration(), new FSAreaRegistration(), new ItemUploadAreaRegistration(), new RebatesAreaRegistration() })
            {
                // The context gives each route the area's name, which the test reads back from
                // DataTokens["area"].
                area.RegisterArea(new AreaRegistrationContext(area.AreaName, routes));
            }
            return routes;
        }

        [Theory]
        [InlineData("~/admin/users/list", "Administration", "AdminApp", "Index", "subroute", "users/list")]
        [InlineData("~/Administration/User", "Administration", "User", "Index", "id", "")]
        [InlineData("~/Administration/SyncSource/12/PostSyncAction/3", "Administration", "SyncSource", "PostSyncAction", "sourceId", "12")]
        [InlineData("~/CRM/Administration/Home/Picklists", "CRM", "Home", "Picklists", "namespace", "Dorlavex.Areas.CRM.Controllers.Administration")]
        [InlineData("~/CRM/Contact", "CRM", "Contact", "Index", "namespace", "Dorlavex.Areas.CRM.Controllers")]
        [InlineData("~/fs/statements/12", "fs", "Home", "Index", "url", "statements/12")]
        [InlineData("~/ItemUpload/UserUpload", "ItemUpload", "UserUpload", "Index", "id", "")]
        [InlineData("~/rebates/app/projects/5", "Rebates", "App", "Index", "url", "projects/5")]
        [InlineData("~/Rebates/Project", "Rebates", "Project", "Index", "id", "")]
        public void Url_reaches_its_area_controller_and_action(string url, string area, string controller, string action, string key, string value)
        {
            var data = AreaRoutes().GetRouteData(new Context(url));

            Assert.NotNull(data);
            Assert.Equal(area, data.DataTokens["area"]);
            Assert.Equal(controller, data.Values["controller"]);
            Assert.Equal(action, data.Values["action"]);
            // The key "namespace" reads the first controller namespace from the Namespaces data
            // token instead of a route value. Any other key is read as a string, so an optional id
            // left out of the URL compares as an empty string.
            var actual = key == "namespace"
                ? ((string[])data.DataTokens["Namespaces"])[0]
                : data.Values[key]?.ToString();
            Assert.Equal(value, actual);
        }

        [Theory]
        [InlineData("~/CRM/api/Accounts")]
        [InlineData("~/Rebates/api/Projects")]
        [InlineData("~/ItemUpload")]
        public void Url_without_a_matching_area_route_is_not_taken(string url)
        {
            // The api paths and a bare "~/ItemUpload" with no controller segment are expected to
            // reach no area route at all.
            Assert.Null(AreaRoutes().GetRouteData(new Context(url)));
        }
    }
}
