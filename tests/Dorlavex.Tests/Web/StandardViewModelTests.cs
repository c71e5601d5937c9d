/*
 * Builds a StandardViewModel under a fake HttpContext whose route carries a controller and an
 * optional area token, then checks the Area, IsAdministration and bundle lists it exposes. Area
 * tokens match regardless of case, and an unknown area such as fs falls back to Root. A crm area
 * with an administration controller becomes CRMAdministration. With default bundles on, the script
 * content paths end with the language resources of the thread's current UI culture.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using Dorlavex.ViewModels;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The standard page model: the area a page belongs to, read from its route, and the default bundles.
    /// </summary>
    public class StandardViewModelTests
    {
        private static StandardViewModel ForRoute(string area, string controller, bool withDefaultBundles)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var routeData = context.Request.RequestContext.RouteData;
            routeData.Values["controller"] = controller;
            // A null area leaves the area token absent rather than set to null.
            if (area != null) routeData.DataTokens["area"] = area;
            // HttpContext.Current is static, so it is set only around the constructor and cleared
            // in finally. This keeps later tests from seeing this request.
            HttpContext.Current = context;
            try
            {
                return new StandardViewModel(null, withDefaultBundles);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Theory]
        [InlineData(null, "Home", Area.Root, false)]
        [InlineData("fs", "Home", Area.Root, false)]
        [InlineData("Rebates", "Project", Area.Rebates, false)]
        [InlineData("administration", "User", Area.Administration, true)]
        [InlineData("CRM", "Contact", Area.CRM, false)]
        [InlineData("crm", "administration", Area.CRMAdministration, true)]
        [InlineData("MBA", "Home", Area.MBA, false)]
        public void Page_area_comes_from_the_route(string area, string controller, Area expected, bool isAdministration)
        {
            var model = ForRoute(area, controller, false);

            Assert.Equal(expected, model.Area);
            Assert.Equal(isAdministration, model.IsAdministration);
            Assert.Empty(model.StylesheetBundleNames);
            Assert.Empty(model.ScriptContentPaths);
        }

        [Fact]
        public void Default_bundles_bring_bootstrap_and_the_language_resources_of_the_current_culture()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            // The UI culture is switched to fr-FR and restored in finally, because the expected
            // language resources path ends in the current culture name.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                var model = ForRoute(null, "Home", true);

                Assert.Equal(new[] { "bootstrap", "dorlavex-js", "dorlavex-ui" }, model.StylesheetBundleNames);
                Assert.Contains("dorlavex", model.ScriptBundleNames);
                Assert.Equal(new[] { "~/Home/ConstantsJS", "~/Home/LangResources/fr-FR" }, model.ScriptContentPaths);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
