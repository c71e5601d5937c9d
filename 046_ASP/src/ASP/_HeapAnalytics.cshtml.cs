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
    
    #line 1 "..\..\Views\Shared\_HeapAnalytics.cshtml"
    using Dorlavex;

    #line default
    #line hidden
    
    #line 2 "..\..\Views\Shared\_HeapAnalytics.cshtml"
    using Dorlavex.App.Heap;

    #line default
    #line hidden
    
    #line 3 "..\..\Views\Shared\_HeapAnalytics.cshtml"
    using Newtonsoft.Json;

    #line default
    #line hidden
    
    #line 4 "..\..\Views\Shared\_HeapAnalytics.cshtml"
    using Shared.Web.Extensions;

    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Mvc.Razor", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_HeapAnalytics.cshtml")]
    public partial class _Page_Views_Shared__HeapAnalytics_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        public _Page_Views_Shared__HeapAnalytics_cshtml()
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


            
            #line 6 "..\..\Views\Shared\_HeapAnalytics.cshtml"
  
    var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();
    if (appContext.IsOnCloud && !string.IsNullOrWhiteSpace(appContext.HeapAnalyticsId) && !HeapUtils.IsAnonymousUser(appContext.Master.User) && HeapUtils.IsMonitoredUrl(appContext.ApplicationUrl))
    {
        var heapIdentifier = HeapUtils.GetHeapIdentifier(appContext.Master.User, appContext.Organisation);
        var heapProperties = JsonConvert.SerializeObject(HeapUtils.GetHeapProperties(appContext, appContext.Master.User, appContext.Organisation, appContext.Master.AuthorisationRequestor), new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });


            
            #line default
            #line hidden
WriteLiteral("        <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 718), Tuple.Create("\"", 757)
            
            #line 11 "..\..\Views\Shared\_HeapAnalytics.cshtml"
, Tuple.Create(Tuple.Create("", 726), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current), 726), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n            window.heap=window.heap||[],heap.load=function(e,t){window.heap.appi" +
"d=e,window.heap.config=t=t||{};var r=document.createElement(\"script\");r.type=\"t" +
"ext/javascript\",r.async=!0,r.src=\"https://cdn.heapanalytics.com/js/heap-\"+e+\".j" +
"s\";var a=document.getElementsByTagName(\"script\")[0];a.parentNode.insertBefore(" +
"r,a);for(var n=function(e){return function(){heap.push([e].concat(Array.prototyp" +
"e.slice.call(arguments,0)))}},p=[\"addEventProperties\",\"addUserProperties\",\"clea" +
"rEventProperties\",\"identify\",\"resetIdentity\",\"removeEventProperty\",\"setEventPr" +
"operties\",\"track\",\"unsetEventProperty\"],o=0;o<p.length;o++)heap[p[o]]=n(p[o])}" +
";   \r\n            heap.load(\'");

            
            #line 15 "..\..\Views\Shared\_HeapAnalytics.cshtml"
                   Write(appContext.HeapAnalyticsId);

            
            #line default
            #line hidden
WriteLiteral("\', {\r\n                disableTextCapture: true\r\n            });\r\n\r\n");

            
            #line 20 "..\..\Views\Shared\_HeapAnalytics.cshtml"
             if(heapIdentifier != null){
            
            
            #line default
            #line hidden
WriteLiteral("\r\n            heap.identify(\"");

            
            #line 22 "..\..\Views\Shared\_HeapAnalytics.cshtml"
                      Write(heapIdentifier);

            
            #line default
            #line hidden
WriteLiteral("\");\r\n            ");

            
            #line 23 "..\..\Views\Shared\_HeapAnalytics.cshtml"
            }
            
            #line default
            #line hidden
WriteLiteral("\r\n            heap.addUserProperties(");

            
            #line 25 "..\..\Views\Shared\_HeapAnalytics.cshtml"
                               Write(Html.Raw(heapProperties));

            
            #line default
            #line hidden
WriteLiteral(");\r\n        </script>\r\n");


            
            #line 27 "..\..\Views\Shared\_HeapAnalytics.cshtml"
    }
    

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
