/*
 * Renders two precompiled views with the model their action passes and checks fragments of the
 * HTML: the text-widget form bound to widget 42, and the database administration page with its
 * owners and dialogs.
 */
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;
using Xunit;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// Precompiled screens brought into the build, rendered from the map with the models their actions pass.
    /// </summary>
    public class DashboardAndDatabaseViewsTests
    {
        [Fact]
        public void Text_widget_page_renders_the_model_DashboardController_TextWidget_passes()
        {
            var html = ViewRendering.Render("~/Views/Dashboard/TextWidget.cshtml",
                () => new TextWidgetViewModel { Widget = new Widget { ID = 42 } }, controller: "Dashboard");

            // The widget ID fills both name and data-name, tying the colour inputs to widget 42.
            Assert.Contains("id=\"text-widget-background-colour\" name=\"42\" data-name=\"42\"", html);
            Assert.Contains("id=\"text-widget-border-highlight\" name=\"42\"", html);
            // A newly made widget model carries no earlier values, so no data-old-value attributes
            // are written.
            Assert.DoesNotContain("data-old-value", html);
        }

        [Fact]
        public void Database_administration_page_writes_the_database_its_owners_and_its_dialogs()
        {
            var database = new Dorlavex.Models.Master.Database { ID = 7, Name = "Sales" };
            database.Owners.Add(new User { Name = "Ann Owner" });

            // DatabaseMetadata is set to null, so the page has to render without it.
            var html = ViewRendering.Render("~/Areas/Administration/Views/Database/Index.cshtml", () => database,
                viewData => viewData["DatabaseMetadata"] = null, controller: "Database", area: "Administration");

            Assert.Contains("var DATABASEID = 7;", html);
            Assert.Contains("Ann Owner", html);
            Assert.Contains("<div id=\"dgChoose\" class=\"modal dorlavex-dialog\">", html);
            Assert.Contains("<div id=\"dgRestriction\"", html);
        }
    }
}
