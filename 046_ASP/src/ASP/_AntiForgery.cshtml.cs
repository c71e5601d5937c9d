#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Dynamic;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Xml.Linq;
    using Dorlavex;
    using Dorlavex.Branding;
    using Dorlavex.Security;
    using Dorlavex.Security.AntiForgery;
    
    #line 1 "..\..\Views\Shared\_AntiForgery.cshtml"
    using System.Web.Mvc;

    #line default
    #line hidden
    
    #line 2 "..\..\Views\Shared\_AntiForgery.cshtml"
    using Shared.Web.Extensions;

    #line default
    #line hidden
    
    #line 3 "..\..\Views\Shared\_AntiForgery.cshtml"
    using Dorlavex;

    #line default
    #line hidden
    
    #line 4 "..\..\Views\Shared\_AntiForgery.cshtml"
    using Dorlavex.Security;

    #line default
    #line hidden
    
    #line 5 "..\..\Views\Shared\_AntiForgery.cshtml"
    using Dorlavex.Security.AntiForgery;

    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Mvc.Razor", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_AntiForgery.cshtml")]
    public partial class _Page_Views_Shared__AntiForgery_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Page_Views_Shared__AntiForgery_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 7 "..\..\Views\Shared\_AntiForgery.cshtml"
  
    var headerName = AntiForgeryValidation.RequestVerificationHeaderName;


            
            #line default
            #line hidden
WriteLiteral("\r\n<script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 598), Tuple.Create("\"", 637)
            
            #line 13 "..\..\Views\Shared\_AntiForgery.cshtml"
, Tuple.Create(Tuple.Create("", 606), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current)
            
            #line default
            #line hidden
, 606), false)
);

WriteLiteral(">\r\n(function (requestObject) {\r\n\r\n    requestObject.prototype.origOpen = XMLHttpRequest.protot" +
"ype.open;\r\n    requestObject.prototype.open = function () {\r\n        this.origOpen" +
".apply(this, arguments);\r\n\r\n        if (this.withCredentials) {\r\n            r" +
"eturn;\r\n        }\r\n\r\n        const tokenElement = document.querySelector(\'input[" +
"name=\"");

            
            #line 26 "..\..\Views\Shared\_AntiForgery.cshtml"
              Write(headerName);

            
            #line default
            #line hidden
WriteLiteral("\"]\');\r\n\r\n        if (tokenElement === null || tokenElement.value.length === " +
"0) {\r\n            return;\r\n        }\r\n\r\n        const tokenValue = tokenEleme" +
"nt.value;\r\n\r\n        const requestedUrl = arguments[1];\r\n        const isAbsolut" +
"e = requestedUrl.match(/^(https?:)?\\/\\//i);\r\n\r\n        if (isAbsolute) {\r\n       " +
"     const parsedUrl = new URL(requestedUrl, location.href);\r\n\r\n            if (parsedUrl.host" +
"name !== location.hostname) {\r\n                return;\r\n            }\r\n        " +
"}\r\n\r\n        this.setRequestHeader(\'");

            
            #line 48 "..\..\Views\Shared\_AntiForgery.cshtml"
                        Write(headerName);

            
            #line default
            #line hidden
WriteLiteral("\', tokenValue);\r\n    };\r\n})(XMLHttpRequest);\r\n</script>");

        }
    }
}
#pragma warning restore 1591
