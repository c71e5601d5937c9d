/*
 * Writes a save form for a new folder, a delete button and a table of the model's folders, with
 * one row per folder keyed by its ID in data-id. The delete button carries only its action address
 * in data-url and posts nothing itself. Each row's last three cells are the Count of the folder's
 * UserFolders, Favourites and Dashboards collections.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The folders (Administration HomeController.Folders, DorlavexMaster): the master's folders with whether they allow
    /// posts and their shared users, favourites and dashboards (the counts Home/FolderGrid gives), a folder posted to
    /// Folder/Save (id 0 for a new one) and the grid's selection deleted through Folder/Delete.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/Folders.cshtml")]
    public class _Page_Areas_Administration_Views_Home_Folders_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
        public _Page_Areas_Administration_Views_Home_Folders_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
    ViewBag.Title = Language.Folders;

WriteLiteral("<h1>");
Write(Language.Folders);
WriteLiteral("</h1>\r\n<form id=\"frmFolder\" method=\"post\" action=\"");
Write(Url.Action("Save", "Folder"));
// The hidden id is fixed at 0, so this form as written always posts 0.
WriteLiteral("\">\r\n    <input type=\"hidden\" name=\"id\" value=\"0\" />\r\n    <label>");
Write(Language.Name);
// An unticked box posts no canAcceptPost field, and a ticked one posts "true".
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"name\" maxlength=\"50\" /></label>\r\n    <label><input type=\"checkbox\" name=\"canAcceptPost\" value=\"true\" /> ");
Write(Language.AllowPostsToThisFolder);
WriteLiteral("</label>\r\n    <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Save);
WriteLiteral("</button>\r\n</form>\r\n<button class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("Delete", "Folder"));
WriteLiteral("\">");
Write(Language.Delete);
WriteLiteral("</button>\r\n<table class=\"table\" data-id=\"folders\">\r\n    <tr><th>");
Write(Language.Name);
WriteLiteral("</th><th>");
Write(Language.AllowPosts);
WriteLiteral("</th><th>");
Write(Language.NoSharedUsers);
WriteLiteral("</th><th>");
Write(Language.NoFavourites);
WriteLiteral("</th><th>");
Write(Language.NoDashboards);
WriteLiteral("</th></tr>\r\n");
            // OrderBy uses the default string comparer, which is culture-sensitive and puts null
            // names first. ToList materialises the sorted folders before the rows are written.
            foreach (var folder in Model.Folders.OrderBy(f => f.Name).ToList())
            {
WriteLiteral("    <tr data-id=\"");
Write(folder.ID);
WriteLiteral("\"><td>");
Write(folder.Name);
WriteLiteral("</td><td>");
// Comparing with true makes anything other than true show as No, including null if the property is
// nullable.
Write(folder.CanAcceptPost == true ? Language.Yes : Language.No);
WriteLiteral("</td><td>");
// Each row reads Count on three of the folder's collections, so all three must be non-null here.
Write(folder.UserFolders.Count);
WriteLiteral("</td><td>");
Write(folder.Favourites.Count);
WriteLiteral("</td><td>");
Write(folder.Dashboards.Count);
WriteLiteral("</td></tr>\r\n");
            }
WriteLiteral("</table>\r\n");
        }
    }
}
#pragma warning restore 1591
