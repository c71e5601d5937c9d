/*
 * Renders a sign-in-style panel holding an empty 400 by 400 canvas, followed by a link back to
 * sign-in.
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
    /// The Snake page (SecurityController.Snake): the game's board, in the sign-in panel.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Security/Snake.cshtml")]
    public class _Page_Views_Security_Snake_cshtml : SecurityViewPage<dynamic>
    {
        public _Page_Views_Security_Snake_cshtml()
        {
        }
        public override void Execute()
        {
            // The heading is a fixed string, not a language resource, so it stays the same in
            // every language.
            WritePanelStart("Snake");
// The canvas is written empty; nothing in this page draws on it.
WriteLiteral("        <canvas id=\"snake\" width=\"400\" height=\"400\"></canvas>\r\n");
            WriteLink(Language.SignIn, Url.Action("SignIn", "Security"));
            WritePanelEnd();
        }
    }
}
#pragma warning restore 1591
