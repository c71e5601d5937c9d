namespace ASP {
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    
    #line 3 "..\..\Views\Designer\Index.cshtml"
    
    #line default
    #line hidden
    using System.Web.WebPages;
    
    #line 4 "..\..\Views\Designer\Index.cshtml"
    
    #line default
    #line hidden
    
    #line 1 "..\..\Views\Designer\Index.cshtml"
    using Dorlavex.Models;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Designer\Index.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    using Shared.Web;
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Razor", "4.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Designer/Index.cshtml")]
    public partial class _Page_Views_Designer_Index_cshtml : System.Web.Mvc.WebViewPage<DesignerViewModel> {
        public _Page_Views_Designer_Index_cshtml() {
        }
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
    }
}
#pragma warning restore 1591
