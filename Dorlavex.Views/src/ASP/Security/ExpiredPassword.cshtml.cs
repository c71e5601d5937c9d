/*
 * Renders the expired-password panel through the SecurityViewPage helpers. WritePanelStart comes
 * first, then either the invalid-token message with a sign-in link or the change form, then
 * WritePanelEnd. The form carries the Username and Token of the current request back with the
 * post.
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
    /// The expired-password page (SecurityController.ExpiredPassword): with the token of the sign-in that found the
    /// password expired (ViewBag.IsValidToken), the form posting ExpiredPasswordModel back to ExpiredPassword.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/ExpiredPassword.cshtml")]
    public class _Page_Views_Security_ExpiredPassword_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_ExpiredPassword_cshtml()
        {
        }
        public override void Execute()
        {
            WritePanelStart(Language.ExpiredPassword);
            // Only an explicit false shows the message. When IsValidToken is not set, null ==
            // false is false, so the form is rendered.
            if (ViewBag.IsValidToken == false)
            {
WriteLiteral("        <p>");
Write(Language.MissingInvalidOrExpiredSecurityToken);
WriteLiteral("</p>\r\n");
                WriteLink(Language.SignIn, Url.Action("SignIn", "Security"));
            }
            else
            {
WriteLiteral("        <form id=\"frmExpiredPassword\" method=\"post\" action=\"");
Write(Url.Action("ExpiredPassword", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"Username\" value=\"");
// Request[...] searches the query string, form, cookies and server variables. A missing key writes
// an empty value, and Write encodes what it finds.
Write(Request["Username"]);
WriteLiteral("\" />\r\n            <input type=\"hidden\" name=\"Token\" value=\"");
Write(Request["Token"]);
WriteLiteral("\" />\r\n");
                // No value is passed, so after a failed post all three password boxes come back
                // empty.
                WriteInput("password", "CurrentPassword", Language.CurrentPassword);
                WriteInput("password", "NewPassword", Language.NewPassword);
                WriteInput("password", "ConfirmPassword", Language.ConfirmPassword);
WriteLiteral("            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.ChangePassword);
WriteLiteral("</button>\r\n        </form>\r\n");
            }
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
