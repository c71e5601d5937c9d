// Stand-in for System.Web.Optimization's Scripts helper: a <script> tag a path; a path that names a bundle of the
// bundle table gives a tag for each file the bundle joins (the files are not joined or minified).
using System.Linq;
using System.Text;

namespace System.Web.Optimization
{
    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                foreach (var file in bundle != null ? bundle.Files.ToArray() : new[] { path })
                {
                    var src = file.StartsWith("~") ? VirtualPathUtility.ToAbsolute(file) : file;
                    html.AppendLine($"<script src=\"{HttpUtility.HtmlAttributeEncode(src)}\"></script>");
                }
            }
            return new HtmlString(html.ToString());
        }
    }
}
