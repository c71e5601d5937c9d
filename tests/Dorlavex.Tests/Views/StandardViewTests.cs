using Dorlavex.ViewModels;
using Xunit;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// The standard page host as the external views' error handler renders it: StandardView with the view-specific
    /// partial its model names, from the map.
    /// </summary>
    public class StandardViewTests
    {
        [Fact]
        public void Standard_view_brings_in_the_view_specific_partial_and_puts_the_key_values_into_the_page()
        {
            var html = ViewRendering.Render("~/Views/Shared/StandardView.cshtml",
                () =>
                {
                    var model = new StandardViewModelForRazorView(null, "_ExternalError", null, false, false) { PageTitle = "Shared view" };
                    model.BodyClasses.Add("error-body");
                    model.KeyValues.Add("logID", 42);
                    return model;
                },
                viewData => viewData["ErrorMessage"] = "This link has been removed",
                controller: "Favourite");

            Assert.Contains("<title>Shared view</title>", html);
            Assert.Contains("<body class=\"error-body\">", html);
            Assert.Contains("<div class=\"external-error\">", html);
            Assert.Contains("This link has been removed", html);
            Assert.Contains("logID\\&quot;:42", html);
        }
    }
}
