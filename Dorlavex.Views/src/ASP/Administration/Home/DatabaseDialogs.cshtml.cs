/*
 * Renders three modal forms, each built by calling WriteDialogStart, then field helpers, then
 * WriteDialogEnd, and Execute has to keep that order. The start helper opens the modal, form and
 * modal-body elements that only the end helper closes. The field helpers write form-group or
 * checkbox divs into whichever body is open. The model is never read: visible text comes from
 * Language resources and form targets from Url.Action.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The Databases page's dialogs (Administration HomeController.DatabaseDialogs, DorlavexMaster; the page puts the
    /// captured partial in its KeyValues as databaseDialogsHtml): a new database (Database/CreateDatabase), an existing
    /// SQL database added by name (Database/AddDatabase; its names from Database/Available) and a clone of a database
    /// (Database/Clone, with what the clone takes over).
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/DatabaseDialogs.cshtml")]
    public class _Page_Areas_Administration_Views_Home_DatabaseDialogs_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
        public _Page_Areas_Administration_Views_Home_DatabaseDialogs_cshtml()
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
            // The create and add dialogs both post a field named databaseTitle, but each sits in
            // its own form, so only the submitted dialog's value is sent.
            WriteDialogStart("dgCreateDatabase", Language.NewDatabase, Url.Action("CreateDatabase", "Database"));
            WriteTextInput(Language.Title, "databaseTitle");
            WriteCheckbox(Language.FinanceDatabase, "isFinanceDatabase", false);
            WriteDialogEnd(Language.Create);

            WriteDialogStart("dgAddDatabase", Language.AddDatabase, Url.Action("AddDatabase", "Database"));
// No option elements are written here. The select only carries the Available action's address in
// data-url, so it posts a databaseName only once options are put into it.
WriteLiteral("                    <div class=\"form-group\"><label class=\"control-label\">");
Write(Language.Database);
WriteLiteral("</label> <select class=\"form-control\" name=\"databaseName\" data-url=\"");
Write(Url.Action("Available", "Database"));
WriteLiteral("\"></select></div>\r\n");
            WriteTextInput(Language.Title, "databaseTitle");
            WriteDialogEnd(Language.Add);

            WriteDialogStart("dgCloneDatabase", Language.CloneDatabase, Url.Action("Clone", "Database"));
// Written without a value, so the clone form posts whatever id it holds at submit time, which is
// empty if nothing fills it.
WriteLiteral("                    <input type=\"hidden\" name=\"id\" />\r\n");
            WriteTextInput(Language.DisplayName, "name");
            // The label joins two resources with a space, for example "Group" and "Favourites"
            // giving "Group Favourites".
            WriteCheckbox(Language.Group + " " + Language.Favourites, "cloneGroupFavourites", true);
            WriteCheckbox(Language.PersonalFavourites, "clonePersonalFavourites", true);
            WriteCheckbox(Language.DefinedPeriods, "clonePeriods", true);
            WriteCheckbox(Language.Users, "cloneUser", true);
            WriteCheckbox(Language.Split, "cloneSplit", true);
            WriteCheckbox(Language.Design, "cloneDesign", true);
            WriteDialogEnd(Language.Clone);
        }

        /// <summary>
        /// The id is written raw by WriteLiteral and must already be valid attribute text. Title
        /// and action go through Write, which HTML-encodes strings. The modal-body div is left open
        /// for the field helpers.
        /// </summary>
        private void WriteDialogStart(string id, string title, string action)
        {
WriteLiteral("<div id=\"");
WriteLiteral(id);
WriteLiteral("\" class=\"modal dorlavex-dialog\">\r\n    <div class=\"modal-dialog\">\r\n        <div class=\"modal-content\">\r\n            <form method=\"post\" action=\"");
Write(action);
WriteLiteral("\">\r\n                <div class=\"modal-header\">\r\n                    <h4 class=\"modal-title\">");
Write(title);
WriteLiteral("</h4>\r\n                </div>\r\n                <div class=\"modal-body\">\r\n");
        }

        /// <summary>
        /// Each text input gets the same 50-character maxlength, and its name is written raw.
        /// </summary>
        private void WriteTextInput(string label, string name)
        {
WriteLiteral("                    <div class=\"form-group\"><label class=\"control-label\">");
Write(label);
WriteLiteral("</label> <input class=\"form-control\" type=\"text\" name=\"");
WriteLiteral(name);
WriteLiteral("\" maxlength=\"50\" /></div>\r\n");
        }

        /// <summary>
        /// isChecked only sets the initial state. A ticked box posts "true", while an unticked one
        /// is left out of the post entirely by the browser.
        /// </summary>
        private void WriteCheckbox(string label, string name, bool isChecked)
        {
WriteLiteral("                    <div class=\"checkbox\"><label><input type=\"checkbox\" name=\"");
WriteLiteral(name);
WriteLiteral("\" value=\"true\" data-boolean=\"true\"");
            if (isChecked)
            {
WriteLiteral(" checked=\"checked\"");
            }
WriteLiteral(" />");
Write(label);
WriteLiteral("</label></div>\r\n");
        }

        /// <summary>
        /// Closes the modal-body div, writes the footer, then closes the form and the three outer
        /// divs opened by WriteDialogStart. Cancel is type button with data-dismiss, so it closes
        /// the modal without submitting.
        /// </summary>
        private void WriteDialogEnd(string submit)
        {
WriteLiteral("                </div>\r\n                <div class=\"modal-footer\">\r\n                    <button type=\"button\" class=\"btn btn-default\" data-dismiss=\"modal\">");
Write(Language.Cancel);
WriteLiteral("</button>\r\n                    <button type=\"submit\" class=\"btn btn-primary\">");
Write(submit);
WriteLiteral("</button>\r\n                </div>\r\n            </form>\r\n        </div>\r\n    </div>\r\n</div>\r\n");
        }
    }
}
#pragma warning restore 1591
