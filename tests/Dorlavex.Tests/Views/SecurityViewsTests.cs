/*
 * Renders the sign-in view twice. Once the model and view data turn on the full form, and once an
 * error set in view data should replace the form with the splash error.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels.Security;
using Xunit;

namespace Dorlavex.Tests.Views
{
    /// <summary>
    /// The sign-in page as SecurityController.SignIn renders it: its view and the _Splash layout, from the map.
    /// </summary>
    public class SecurityViewsTests
    {
        [Fact]
        public void Sign_in_page_shows_the_model_the_errors_and_posts_back_to_sign_in()
        {
            var html = ViewRendering.Render("~/Views/Security/SignIn.cshtml",
                () => new SignInViewModel { Placeholder = "CORP", ShowBasicLogin = true, ShowRememberMe = true },
                viewData =>
                {
                    // A model-state error under the SamlErrorMessage key must appear on the
                    // rendered page.
                    viewData.ModelState.AddModelError("SamlErrorMessage", "The identity provider refused");
                    viewData["ResetSMTP"] = true;
                    viewData["CopyrightText"] = "(c) Maker 2026";
                },
                controller: "Security");

            Assert.Contains("<title>" + Language.Dorlavex + "</title>", html);
            Assert.Contains("action=\"/Security/SignIn\"", html);
            Assert.Contains("placeholder=\"CORP\"", html);
            Assert.Contains("name=\"Remember\"", html);
            Assert.Contains("The identity provider refused", html);
            Assert.Contains("href=\"/Security/ForgottenPassword\"", html);
            Assert.Contains("(c) Maker 2026", html);
        }

        [Fact]
        public void Sign_in_page_without_a_connection_shows_the_splash_error_instead_of_the_form()
        {
            // With IsError set and an Error text, the page shows that text and no form with the ID
            // frmSignIn.
            var html = ViewRendering.Render("~/Views/Security/SignIn.cshtml", () => new SignInViewModel(),
                viewData =>
                {
                    viewData["IsException"] = false;
                    viewData["IsError"] = true;
                    viewData["Error"] = Language.TheTrialHasExpired;
                },
                controller: "Security");

            Assert.Contains(Language.TheTrialHasExpired, html);
            Assert.DoesNotContain("frmSignIn", html);
        }
    }
}
