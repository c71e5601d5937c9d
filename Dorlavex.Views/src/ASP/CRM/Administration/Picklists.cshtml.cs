/*
 * Renders every CRM pick list from the DorlavexCRM object in ViewBag.CRM. Four simple lists go
 * through WritePicklist as (id, name) tuples sorted by name. Statuses get their own table with
 * resolved and default columns. Every section closes with WriteNewEntryForm, which posts the
 * list's type with id 0 to PicklistSave and adds a delete button whose URL carries that type. The
 * section's data-type and each row's data-id are written as attributes. Nothing in the markup
 * links them to the delete button.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Models.CRM;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The CRM pick lists (CRM AdministrationController.Picklists; ViewBag.CRM): for each list (call types, contact
    /// methods, job titles, payment statuses, activity statuses) its entries, a new entry posted to
    /// Administration/PicklistSave (id 0) and the selected entries deleted through Administration/PicklistTrash;
    /// statuses show whether they resolve the activity and which is the default, set through
    /// Administration/StatusSetIsDefault.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/CRM/Views/Administration/Picklists.cshtml")]
    public class _Page_Areas_CRM_Views_Administration_Picklists_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Areas_CRM_Views_Administration_Picklists_cshtml()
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
    // ViewBag.CRM is converted at runtime. A value of another type throws here, and a missing one
    // leaves crm null, which throws at the first list below.
    DorlavexCRM crm = ViewBag.CRM;
    ViewBag.Title = Language.CRMPicklists;

WriteLiteral("<h1>");
Write(Language.CRMPicklists);
WriteLiteral("</h1>\r\n");
            // Each list is sorted and materialised, then reduced to ID and Name. This lets one
            // writer serve all four lists. The first argument becomes the section's data-type, the
            // hidden type field and the type in the delete URL.
            WritePicklist("CallType", Language.CallType, crm.CallTypes.OrderBy(i => i.Name).ToList().Select(i => Tuple.Create(i.ID, i.Name)));
            WritePicklist("ContactMethod", Language.ContactMethod, crm.ContactMethods.OrderBy(i => i.Name).ToList().Select(i => Tuple.Create(i.ID, i.Name)));
            WritePicklist("JobTitle", Language.JobTitle, crm.JobTitles.OrderBy(i => i.Name).ToList().Select(i => Tuple.Create(i.ID, i.Name)));
            WritePicklist("PaymentStatus", Language.PaymentStatus, crm.PaymentStatus.OrderBy(i => i.Name).ToList().Select(i => Tuple.Create(i.ID, i.Name)));

WriteLiteral("<section data-type=\"Status\">\r\n    <h2>");
Write(Language.Status);
WriteLiteral("</h2>\r\n    <table class=\"table\">\r\n        <tr><th>");
Write(Language.Name);
WriteLiteral("</th><th>");
Write(Language.ActivityResolved);
WriteLiteral("</th><th>");
Write(Language.IsDefault);
WriteLiteral("</th></tr>\r\n");
            // Statuses are also ordered by name, so the default status appears wherever its name
            // sorts, not first.
            foreach (var status in crm.Status.OrderBy(s => s.Name).ToList())
            {
WriteLiteral("        <tr data-id=\"");
Write(status.ID);
WriteLiteral("\"><td>");
Write(status.Name);
WriteLiteral("</td><td>");
Write(status.IsResolved ? Language.Yes : Language.No);
WriteLiteral("</td><td>");
                // A status flagged as default shows Yes instead of a button. Every other row gets
                // its own form that posts only its id to StatusSetIsDefault. Nothing here limits
                // how many rows show Yes.
                if (status.IsDefault)
                {
Write(Language.Yes);
                }
                else
                {
WriteLiteral("<form method=\"post\" action=\"");
Write(Url.Action("StatusSetIsDefault", "Administration"));
WriteLiteral("\"><input type=\"hidden\" name=\"id\" value=\"");
Write(status.ID);
WriteLiteral("\" /><button type=\"submit\" class=\"btn btn-default\">");
Write(Language.SetDefault);
WriteLiteral("</button></form>");
                }
WriteLiteral("</td></tr>\r\n");
            }
WriteLiteral("    </table>\r\n");
            // true adds the activity-resolved checkbox, which only the status form has.
            WriteNewEntryForm("Status", true);
WriteLiteral("</section>\r\n");
        }

        /// <summary>One pick list: its entries (id, name), the form for a new one and the delete button.</summary>
        private void WritePicklist(string type, string title, IEnumerable<Tuple<int, string>> entries)
        {
WriteLiteral("<section data-type=\"");
// type is written without encoding, so it must already be safe as markup. Every caller here passes
// a fixed identifier.
WriteLiteral(type);
WriteLiteral("\">\r\n    <h2>");
Write(title);
WriteLiteral("</h2>\r\n    <table class=\"table\">\r\n        <tr><th>");
Write(Language.Name);
WriteLiteral("</th></tr>\r\n");
            // An empty list still yields the header row and the new-entry form below.
            foreach (var entry in entries)
            {
WriteLiteral("        <tr data-id=\"");
Write(entry.Item1);
WriteLiteral("\"><td>");
Write(entry.Item2);
WriteLiteral("</td></tr>\r\n");
            }
WriteLiteral("    </table>\r\n");
            WriteNewEntryForm(type, false);
WriteLiteral("</section>\r\n");
        }

        /// <summary>
        /// Writes the add form for one list. It posts the list's type with id 0 to PicklistSave,
        /// adds the resolved checkbox when isStatus is set, and carries the list's delete button.
        /// </summary>
        private void WriteNewEntryForm(string type, bool isStatus)
        {
WriteLiteral("    <form method=\"post\" action=\"");
Write(Url.Action("PicklistSave", "Administration"));
WriteLiteral("\">\r\n        <input type=\"hidden\" name=\"type\" value=\"");
// Also written without encoding, like the section's data-type.
WriteLiteral(type);
WriteLiteral("\" />\r\n        <input type=\"hidden\" name=\"id\" value=\"0\" />\r\n        <label>");
Write(Language.Name);
WriteLiteral(" <input class=\"form-control\" type=\"text\" name=\"name\" /></label>\r\n");
            if (isStatus)
            {
// An unchecked box sends no isResolved field at all; a checked one sends true.
WriteLiteral("        <label><input type=\"checkbox\" name=\"isResolved\" value=\"true\" /> ");
Write(Language.ActivityResolved);
WriteLiteral("</label>\r\n");
            }
WriteLiteral("        <button type=\"submit\" class=\"btn btn-primary\">");
Write(Language.Add);
// type="button" keeps this from submitting the add form. Its data-url is the PicklistTrash URL
// carrying the list's type, for example type=JobTitle.
WriteLiteral("</button>\r\n        <button type=\"button\" class=\"btn btn-default\" data-id=\"btnDelete\" data-url=\"");
Write(Url.Action("PicklistTrash", "Administration", new { type }));
WriteLiteral("\">");
Write(Language.Delete);
WriteLiteral("</button>\r\n    </form>\r\n");
        }
    }
}
#pragma warning restore 1591
