/*
 * Writes a multipart POST form to Export/Run for one export: hidden id and databaseID fields, then
 * one labelled control per parameter ordered by Sequence, each named values[name] and prefilled
 * with its stored value. Hidden parameters become bare hidden fields, and text areas and property
 * drop-downs have their own markup. Every other type is an input whose type InputType chooses.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex.Master.Constants;
    using Dorlavex.MultiLingual.LanguageResources;

    /// <summary>
    /// The run form of a custom action (ExportController.Html, a partial): the export's name and description, then one
    /// input a parameter in Sequence order, named values[parameter name] and filled with its default, posted with the
    /// export's and the database's IDs to Export/Run. A Property parameter chooses from the dimension's properties
    /// (ViewBag.Properties).
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Export/Html.cshtml")]
    public class _Page_Views_Export_Html_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.Master.Export>
    {
        public _Page_Views_Export_Html_cshtml()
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
    // Without ViewBag.Properties the list is empty, so a property parameter renders a drop-down
    // with no options.
    IEnumerable<string> properties = ViewBag.Properties ?? new List<string>();

// multipart/form-data is what lets a file-type input send the file's contents.
WriteLiteral("<form class=\"export\" method=\"post\" enctype=\"multipart/form-data\" action=\"");
Write(Url.Action("Run", "Export"));
WriteLiteral("\">\r\n    <h3>");
Write(Model.Name);
WriteLiteral("</h3>\r\n    <p>");
Write(Model.Description);
WriteLiteral("</p>\r\n    <input type=\"hidden\" name=\"id\" value=\"");
Write(Model.ID);
WriteLiteral("\" />\r\n    <input type=\"hidden\" name=\"databaseID\" value=\"");
// The database ID is echoed from the query string, HTML-encoded by Write; an absent key writes an
// empty value.
Write(Request.QueryString["databaseID"]);
WriteLiteral("\" />\r\n");

            // Missing sequences sort last and OrderBy is stable, so sequences 2, none, 1 come out
            // as 1, 2, none.
            foreach (var parameter in Model.Parameters.OrderBy(p => p.Sequence ?? int.MaxValue))
            {
                var name = "values[" + parameter.Name + "]";
                // Kept as raw attribute text and written with WriteLiteral, since Write would
                // encode its quotes.
                var required = parameter.IsRequired ? " required=\"required\"" : "";
                if (parameter.Type == MasterConstants.ParameterTypes.HIDDEN)
                {
WriteLiteral("    <input type=\"hidden\" name=\"");
Write(name);
WriteLiteral("\" value=\"");
Write(parameter.Value);
WriteLiteral("\" />\r\n");
                    // Skips the label paragraph, so a hidden parameter takes no visible space.
                    continue;
                }

WriteLiteral("    <p><label>");
Write(parameter.Title ?? parameter.Name);
WriteLiteral(" ");
                if (parameter.Type == MasterConstants.ParameterTypes.TEXT_AREA)
                {
WriteLiteral("<textarea name=\"");
Write(name);
WriteLiteral("\"");
WriteLiteral(required);
WriteLiteral(">");
Write(parameter.Value);
WriteLiteral("</textarea>");
                }
                else if (parameter.Type == MasterConstants.ParameterTypes.PROPERTY)
                {
WriteLiteral("<select name=\"");
Write(name);
WriteLiteral("\"");
WriteLiteral(required);
WriteLiteral(">");
                    // Options carry no value attribute, so the posted value is the option text;
                    // the one equal to the stored value, compared ordinally, starts selected.
                    foreach (var property in properties)
                    {
WriteLiteral("<option");
                        if (property == parameter.Value)
                        {
WriteLiteral(" selected=\"selected\"");
                        }
WriteLiteral(">");
Write(property);
WriteLiteral("</option>");
                    }
WriteLiteral("</select>");
                }
                else
                {
WriteLiteral("<input type=\"");
// Written raw; InputType only returns fixed type names.
WriteLiteral(InputType(parameter.Type));
WriteLiteral("\" name=\"");
Write(name);
WriteLiteral("\" value=\"");
// A secret's stored value never goes into the page.
Write(parameter.Type == MasterConstants.ParameterTypes.SECRET ? null : parameter.Value);
WriteLiteral("\"");
WriteLiteral(required);
WriteLiteral(" />");
                }
WriteLiteral("</label></p>\r\n");
            }

WriteLiteral("    <button type=\"submit\">");
Write(Language.Run);
WriteLiteral("</button>\r\n</form>\r\n");
        }

        /// <summary>The input type of a parameter type; lookups and free text are typed in.</summary>
        private static string InputType(string parameterType)
        {
            // Any type not listed, including unknown ones, falls back to a plain text input.
            switch (parameterType)
            {
                case MasterConstants.ParameterTypes.SECRET: return "password";
                case MasterConstants.ParameterTypes.DATE: return "date";
                case MasterConstants.ParameterTypes.DATE_TIME: return "datetime-local";
                case MasterConstants.ParameterTypes.FILE: return "file";
                default: return "text";
            }
        }
    }
}
#pragma warning restore 1591
