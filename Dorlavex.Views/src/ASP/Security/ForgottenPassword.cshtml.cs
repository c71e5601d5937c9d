/*
 * Renders one of three forgotten-password states in priority order: reset disabled, e-mail sent,
 * or the username form. The link back to sign-in follows in every state, and the SecurityViewPage
 * panel wraps it all.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The forgotten-password page (SecurityController.ForgottenPassword): the form posting the username back to
    /// ForgottenPassword; once posted (ViewBag.Username), that an e-mail has been sent; when password changes are
    /// prevented (ViewBag.PasswordChangeNotAllowed), that reset is disabled.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/ForgottenPassword.cshtml")]
    public class _Page_Views_Security_ForgottenPassword_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_ForgottenPassword_cshtml()
        {
        }
        public override void Execute()
        {
            WritePanelStart(Language.ForgottenPassword);
            // Checked first, so the disabled message wins even when a username was just posted. A
            // missing flag compares as not true.
            if (ViewBag.PasswordChangeNotAllowed == true)
            {
WriteLiteral("        <p>");
Write(Language.PasswordResetDisabled);
WriteLiteral("</p>\r\n        <p>");
Write(Language.ContactYourAdministrator);
WriteLiteral("</p>\r\n");
            }
            else if (!string.IsNullOrWhiteSpace(ViewBag.Username))
            {
// Reached only when ViewBag.Username holds non-whitespace text; null or blank falls through to the
// form. The username itself is not echoed.
WriteLiteral("        <p>");
Write(Language.EmailHasBeenSent);
WriteLiteral("</p>\r\n        <p>");
Write(Language.IfYouDoNotReceiveTheEmailCheckYourSpamFolderOrContactYourAdministratorAsThereMightBeAnIssueWithYourAccountOrRegisteredEmailAddress);
WriteLiteral("</p>\r\n");
            }
            else
            {
WriteLiteral("        <form id=\"frmForgottenPassword\" method=\"post\" action=\"");
Write(Url.Action("ForgottenPassword", "Security"));
WriteLiteral("\">\r\n");
                // The field is posted as lower-case username.
                WriteInput("text", "username", Language.Username);
WriteLiteral("            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.ResetPassword);
WriteLiteral("</button>\r\n        </form>\r\n");
            }
            // Outside the branches, so every state shows the link back to sign-in.
            WriteLink(Language.Back, Url.Action("SignIn", "Security"));
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
