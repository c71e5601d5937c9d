/*
 * Renders the sign-in panel. WritePanelStart writes the model-state errors, followed by the delay
 * notice, then either the basic form or the SSO form, then at most one forgotten-password link.
 * WritePanelEnd closes the panel, and the marketing panel comes after it. returnUrl is read once
 * and goes into whichever form is shown.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.Extensions;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.ViewModels.Security;

    /// <summary>
    /// The sign-in page (SecurityController.SignIn), laid out by _Splash: the errors of the model state (the
    /// "SamlErrorMessage" key among them), the delay after failed attempts, the username and password form posting
    /// SignInModel back to SignIn, or the single sign-on form posting to ExternalSignIn when only SSO may be used, the
    /// forgotten-password link the ViewBag offers, the marketing panel and the footer.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/SignIn.cshtml")]
    public class _Page_Views_Security_SignIn_cshtml : SecurityViewPage<SignInViewModel>
    {
        public _Page_Views_Security_SignIn_cshtml()
        {
        }
        public override void Execute()
        {
            // A null model is replaced by a new SignInViewModel, so the flags below take that
            // object's initial values instead of throwing.
            var model = Model ?? new SignInViewModel();
            // The query string wins over the form. A GET with ?returnUrl=/x uses /x, and a
            // re-rendered failed post keeps the posted ReturnUrl.
            var returnUrl = Request.QueryString["returnUrl"] ?? Request.Form["ReturnUrl"];
            WritePanelStart(Language.SignIn);
            // Written only when a next-allowed time is set. The unix time and the remaining
            // attempts go into data attributes, and the message text is written as it stands.
            if (model.NextAllowedAttemptUnixTime.HasValue)
            {
WriteLiteral("        <p class=\"alert alert-danger\" id=\"signInDelay\" data-next-allowed-attempt=\"");
Write(model.NextAllowedAttemptUnixTime);
WriteLiteral("\" data-remaining-attempts=\"");
Write(model.RemainingLoginAttempts);
WriteLiteral("\">");
Write(Language.PleaseWaitXAndTrySigningInAgain);
WriteLiteral("</p>\r\n");
            }
            if (model.ShowBasicLogin)
            {
WriteLiteral("        <form id=\"frmSignIn\" method=\"post\" action=\"");
Write(Url.Action("SignIn", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"ReturnUrl\" value=\"");
Write(returnUrl);
WriteLiteral("\" />\r\n            <input type=\"hidden\" name=\"Language\" value=\"");
// Same precedence as returnUrl: query-string language first, then the posted Language.
Write(Request.QueryString["language"] ?? Request.Form["Language"]);
// Written empty; nothing in this page fills it.
WriteLiteral("\" />\r\n            <input type=\"hidden\" name=\"Timezone\" id=\"Timezone\" value=\"\" />\r\n");
                // A null Placeholder falls back to the Username label. After a failed post the
                // username is refilled from the form, but the password never is.
                WriteInput("text", "Username", model.Placeholder ?? Language.Username, Request.Form["Username"]);
                WriteInput("password", "Password", Language.Password);
                // The Remember checkbox sends true only when ticked.
                if (model.ShowRememberMe)
                {
WriteLiteral("            <div class=\"checkbox\"><label><input type=\"checkbox\" name=\"Remember\" value=\"true\" /> ");
Write(Language.RememberMe);
WriteLiteral("</label></div>\r\n");
                }
WriteLiteral("            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.SignIn);
WriteLiteral("</button>\r\n        </form>\r\n");
            }
            else
            {
WriteLiteral("        <p>");
Write(Language.PleaseSignInUsingSSO);
WriteLiteral("</p>\r\n        <form id=\"frmExternalSignIn\" method=\"post\" action=\"");
Write(Url.Action("ExternalSignIn", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"returnUrl\" value=\"");
Write(returnUrl);
WriteLiteral("\" />\r\n            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.SingleSignOnSSO);
WriteLiteral("</button>\r\n        </form>\r\n");
            }
            // Only one link is written, in this order: the LDAP reset address, opened in a new
            // tab, then the SMTP reset page when ResetSMTP is exactly true, then a mailto address.
            if (!string.IsNullOrWhiteSpace(ViewBag.ResetLDAP))
            {
WriteLiteral("        <a class=\"forgotten-password\" target=\"_blank\" href=\"");
Write(ViewBag.ResetLDAP);
WriteLiteral("\">");
Write(Language.ForgottenPassword_Q);
WriteLiteral("</a>\r\n");
            }
            else if (ViewBag.ResetSMTP == true)
            {
WriteLiteral("        <a class=\"forgotten-password\" href=\"");
Write(Url.Action("ForgottenPassword", "Security"));
WriteLiteral("\">");
Write(Language.ForgottenPassword_Q);
WriteLiteral("</a>\r\n");
            }
            else if (!string.IsNullOrWhiteSpace(ViewBag.ForgottenEmail))
            {
WriteLiteral("        <a class=\"forgotten-password\" href=\"mailto:");
Write(ViewBag.ForgottenEmail);
WriteLiteral("\">");
Write(Language.ForgottenPassword_Q);
WriteLiteral("</a>\r\n");
            }
            // Closes the panel and footer first, so the marketing panel is written after the
            // footer, outside the main div.
            WritePanelEnd();
            if (!string.IsNullOrWhiteSpace(model.MarketImageURL))
            {
WriteLiteral("<div class=\"marketing-panel\">\r\n");
                // Without a target URL only the image is shown; with one, the image links to it in
                // a new tab. Url.Content resolves ~-relative paths for both.
                if (string.IsNullOrWhiteSpace(model.MarketTargetURL))
                {
WriteLiteral("    <img src=\"");
Write(Url.Content(model.MarketImageURL));
WriteLiteral("\" />\r\n");
                }
                else
                {
WriteLiteral("    <a target=\"_blank\" href=\"");
Write(Url.Content(model.MarketTargetURL));
WriteLiteral("\"><img src=\"");
Write(Url.Content(model.MarketImageURL));
WriteLiteral("\" /></a>\r\n");
                }
WriteLiteral("</div>\r\n");
            }
        }
    }
}
#pragma warning restore 1591
