/*
 * Builds a tag that embeds a resource, with src, id, height and width attributes. The title
 * attribute is added only when it is not blank, and the tag is returned without being rendered.
 */
using System.Web.Mvc;

namespace Shared.Web.Utilities
{
    public class HtmlUtilities
    {
        public static TagBuilder CreateHTMLTag(string tagName, string url, string id, string height, string width, string title = "")
        {
            var tag = new TagBuilder(tagName);
            tag.Attributes["src"] = url;
            tag.Attributes["id"] = id;
            tag.Attributes["height"] = height;
            tag.Attributes["width"] = width;

            if (!string.IsNullOrWhiteSpace(title))
            {
                tag.Attributes["title"] = title;
            }

            return tag;
        }
    }
}
