/*
 * Writes a table with the version and licence-usage rows, then, only when connection details are
 * allowed, a second table with one row per connection. Each connection row reads just DataSource
 * and InitialCatalog from its SqlConnectionStringBuilder, so no other part of the string reaches
 * the page.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The Environment page (Administration HomeController.Environment, DorlavexMaster): the application's version, the
    /// licence usage as the action words it (ViewBag.LicenceUsage), and, when ViewBag.ShowConnectionDetails allows, the
    /// server and database of the master, CRM and sync connection strings (their credentials are not shown).
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/Environment.cshtml")]
    public class _Page_Areas_Administration_Views_Home_Environment_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
        public _Page_Areas_Administration_Views_Home_Environment_cshtml()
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
    ViewBag.Title = Language.Environment;
    // A missing ViewBag entry reads as null and falls back to false, which leaves the connections
    // table out. A non-bool value fails the dynamic conversion at run time.
    bool showConnectionDetails = ViewBag.ShowConnectionDetails ?? false;

WriteLiteral("<h1>");
Write(Language.Environment);
WriteLiteral("</h1>\r\n<table class=\"table\" id=\"environment\">\r\n");
            WriteRow(Language.Version, AssemblyVersion.versionString);
            // The explicit cast fails at run time if the action stored anything other than a
            // string.
            WriteRow(Language.LicenceUsage, (string)ViewBag.LicenceUsage);
WriteLiteral("</table>\r\n");

            if (showConnectionDetails)
            {
WriteLiteral("<table class=\"table\" id=\"connections\">\r\n    <tr><th>");
Write(Language.ConnectionString);
WriteLiteral("</th><th>");
Write(Language.Server);
WriteLiteral("</th><th>");
Write(Language.Database);
WriteLiteral("</th></tr>\r\n");
                // A missing entry casts to null, and the ?. in WriteConnection avoids
                // dereferencing it, so the row shows only its label.
                WriteConnection(Language.Master_DB, (SqlConnectionStringBuilder)ViewBag.MasterConnectionString);
                WriteConnection(Language.CRM, (SqlConnectionStringBuilder)ViewBag.CRMConnectionString);
                WriteConnection(Language.Sync, (SqlConnectionStringBuilder)ViewBag.SyncConnectionString);
WriteLiteral("</table>\r\n");
            }
        }

        /// <summary>
        /// Both cells go through Write, so label and value are HTML-encoded.
        /// </summary>
        private void WriteRow(string label, string value)
        {
WriteLiteral("    <tr><th>");
Write(label);
WriteLiteral("</th><td>");
Write(value);
WriteLiteral("</td></tr>\r\n");
        }

        private void WriteConnection(string label, SqlConnectionStringBuilder connectionString)
        {
WriteLiteral("    <tr><td>");
Write(label);
WriteLiteral("</td><td>");
Write(connectionString?.DataSource);
WriteLiteral("</td><td>");
Write(connectionString?.InitialCatalog);
WriteLiteral("</td></tr>\r\n");
        }
    }
}
#pragma warning restore 1591
