#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The reset-password page of the e-mailed link (SecurityController.ResetPassword): with a valid link
    /// (ViewBag.IsValidUrl), the form posting ResetPasswordModel back to ResetPassword, and for an account timed out by
    /// failed sign-ins (ViewBag.IsAccountTimedOut) the form posting the token to RemoveTimeout; else that the link is
    /// invalid or has expired.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/ResetPassword.cshtml")]
    public class _Page_Views_Security_ResetPassword_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_ResetPassword_cshtml()
        {
        }
        public override void Execute()
        {
            WritePanelStart(Language.ResetPassword);
            if (ViewBag.IsValidUrl == false)
            {
WriteLiteral("        <p>");
Write(Language.ThisPasswordResetLinkIsInvalidOrHasExpiredYouCanRequestANewOneOnThe);
WriteLiteral("</p>\r\n");
                WriteLink(Language.ForgottenPassword, Url.Action("ForgottenPassword", "Security"));
            }
            else
            {
WriteLiteral("        <form id=\"frmResetPassword\" method=\"post\" action=\"");
Write(Url.Action("ResetPassword", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"Token\" value=\"");
Write(Request["Token"]);
WriteLiteral("\" />\r\n");
                WriteInput("password", "NewPassword", Language.NewPassword);
                WriteInput("password", "ConfirmPassword", Language.ConfirmPassword);
WriteLiteral("            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.ResetPassword);
WriteLiteral("</button>\r\n        </form>\r\n");
                if (ViewBag.IsAccountTimedOut == true)
                {
WriteLiteral("        <form id=\"frmRemoveTimeout\" method=\"post\" action=\"");
Write(Url.Action("RemoveTimeout", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"token\" value=\"");
Write(Request["Token"]);
WriteLiteral("\" />\r\n            <button type=\"submit\" class=\"btn btn-default\">");
Write(Language.UnlockAccount);
WriteLiteral("</button>\r\n        </form>\r\n");
                }
            }
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
