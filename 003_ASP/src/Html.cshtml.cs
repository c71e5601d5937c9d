/*
 * Renders a page typed to QueryViewModel: Execute writes a div with id "query" and puts the markup
 * of the "_Query" partial view, rendered with this page's model, inside it.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Mvc.Html;
using System.Web.Routing;
using System.Web.Security;
using System.Web.UI;
using System.Web.WebPages;
using Dorlavex.Models;

#line 2 "../../Views/Database/Html.cshtml"

#line default
#line hidden
#line 3 "../../Views/Database/Html.cshtml"
using System.Data.SqlClient;

#line default
#line hidden
#line 4 "../../Views/Database/Html.cshtml"
using System.Web.Helpers;

#line default
#line hidden

namespace ASP
{
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    public class _Page_Views_Database_Html_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.QueryViewModel>
    {
        #line hidden
        public _Page_Views_Database_Html_cshtml()
        {
        }

        protected global_asax ApplicationInstance
        {
            get
            {
                // The cast throws InvalidCastException if the running application object is not a
                // global_asax.
                return ((global_asax)(Context.ApplicationInstance));
            }
        }

        public override void Execute()
        {
WriteLiteral("<div");

WriteLiteral(" id=\"query\"");

WriteLiteral(">\r\n");

WriteLiteral("    ");

#line 11 "../../Views/Database/Html.cshtml"
// Write HTML-encodes plain strings, but the partial's result is already HTML, so it is emitted
// unescaped.
Write(Html.Partial("_Query", Model));

#line default
#line hidden

// Closes the div opened above.
WriteLiteral("\r\n</div>");

        }
    }
}
