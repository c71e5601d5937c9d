#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The provide-email page (SecurityController.ProvideEmail): for a signed-in user without an e-mail address
    /// (ViewBag.HasSignedIn), the form posting the e-mail (ViewBag.UserEmailInput as entered) and ViewBag.ReturnUrl back
    /// to ProvideEmail; otherwise the way to sign in.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/ProvideEmail.cshtml")]
    public class _Page_Views_Security_ProvideEmail_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_ProvideEmail_cshtml()
        {
        }
        public override void Execute()
        {
            WritePanelStart(Language.PleaseProvideAnEmailAddressToContinue);
            if (ViewBag.HasSignedIn == true)
            {
WriteLiteral("        <form id=\"frmProvideEmail\" method=\"post\" action=\"");
Write(Url.Action("ProvideEmail", "Security"));
WriteLiteral("\">\r\n            <input type=\"hidden\" name=\"returnUrl\" value=\"");
Write(ViewBag.ReturnUrl);
WriteLiteral("\" />\r\n");
                WriteInput("email", "email", Language.EmailAddress, (string)ViewBag.UserEmailInput);
WriteLiteral("            <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Continue);
WriteLiteral("</button>\r\n        </form>\r\n");
            }
            else
            {
                WriteLink(Language.SignIn, Url.Action("SignIn", "Security", new { returnUrl = ViewBag.ReturnUrl }));
            }
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
