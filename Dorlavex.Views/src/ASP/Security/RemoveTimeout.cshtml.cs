#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The page of a failed timeout removal (SecurityController.RemoveTimeout posts and goes on to SignIn when it
    /// succeeds): that the link is invalid or has expired (ViewBag.IsValidUrl false), or the model state's error.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/RemoveTimeout.cshtml")]
    public class _Page_Views_Security_RemoveTimeout_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_RemoveTimeout_cshtml()
        {
        }
        public override void Execute()
        {
            WritePanelStart(Language.UnlockAccount);
            if (ViewBag.IsValidUrl == false)
            {
WriteLiteral("        <p>");
Write(Language.ThisPasswordResetLinkIsInvalidOrHasExpiredYouCanRequestANewOneOnThe);
WriteLiteral("</p>\r\n");
                WriteLink(Language.ForgottenPassword, Url.Action("ForgottenPassword", "Security"));
            }
            WriteLink(Language.SignIn, Url.Action("SignIn", "Security"));
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
