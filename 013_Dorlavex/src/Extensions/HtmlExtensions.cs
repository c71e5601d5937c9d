using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Models.Master;
using Shared.Web.Extensions;

namespace Dorlavex.Extensions
{
    /// <summary>
    /// The views' HTML helpers: the application's script and stylesheet bundles by name, the disabled attribute and
    /// a user's profile picture.
    /// </summary>
    public static class HtmlExtensions
    {
        public const string SCRIPT_BUNDLE_PATH = "~/Content/js/bundles";
        public const string STYLESHEET_BUNDLE_PATH = "~/Content/css/bundles";

        public static MvcHtmlString RenderScriptBundle(this HtmlHelper html, string bundleName)
        {
            return html.BuildJavascriptScriptBundle(SCRIPT_BUNDLE_PATH, bundleName);
        }

        public static MvcHtmlString RenderStylesheetBundle(this HtmlHelper html, string bundleName)
        {
            return html.BuildStyleSheetScriptBundle(STYLESHEET_BUNDLE_PATH, bundleName);
        }

        public static MvcHtmlString Disable(this HtmlHelper html)
        {
            return new MvcHtmlString("disabled='disabled'");
        }

        public static MvcHtmlString DisableIf(this HtmlHelper html, bool condition)
        {
            return condition ? html.Disable() : new MvcHtmlString("");
        }

        /// <summary>
        /// An img of the user's picture from UserController.ProfilePicture. That action is cached on the client for
        /// good, so the user's ModifiedOn (set again when the picture is saved) goes in the address.
        /// </summary>
        public static MvcHtmlString RenderProfilePicture(this HtmlHelper html, int userId, IGlobalIdentifierLookup lookup, DorlavexMaster master, int size, string id = null)
        {
            var user = master.User != null && master.User.ID == userId ? master.User : master.Users.Find(userId);
            var url = new UrlHelper(html.ViewContext.RequestContext);
            var img = new TagBuilder("img");
            if (!string.IsNullOrEmpty(id))
                img.Attributes["id"] = id;
            img.Attributes["src"] = url.Action("ProfilePicture", "User", new { area = "", userID = lookup.ToGlobalId<UserId>(userId), v = user?.ModifiedOn.Ticks });
            img.Attributes["alt"] = user?.DisplayName ?? "";
            img.Attributes["width"] = size.ToString();
            img.Attributes["height"] = size.ToString();
            return new MvcHtmlString(img.ToString(TagRenderMode.SelfClosing));
        }
    }
}
