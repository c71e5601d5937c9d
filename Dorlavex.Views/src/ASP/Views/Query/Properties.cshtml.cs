#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The properties of one dimension entity (QueryController.Properties, a partial): the query result's table, each
    /// column (the entity and each of its properties) a line with its value.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Query/Properties.cshtml")]
    public class _Page_Views_Query_Properties_cshtml : System.Web.Mvc.WebViewPage<DataTable>
    {
        public _Page_Views_Query_Properties_cshtml()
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
WriteLiteral("<table class=\"table properties\">\r\n    <thead><tr><th>");
Write(Language.Property);
WriteLiteral("</th><th>");
Write(Language.Value);
WriteLiteral("</th></tr></thead>\r\n    <tbody>\r\n");
            foreach (DataRow row in Model.Rows)
            {
                foreach (DataColumn column in Model.Columns)
                {
WriteLiteral("        <tr><th>");
Write(column.ColumnName);
WriteLiteral("</th><td>");
Write(row[column]);
WriteLiteral("</td></tr>\r\n");
                }
            }
WriteLiteral("    </tbody>\r\n</table>\r\n");
        }
    }
}
#pragma warning restore 1591
