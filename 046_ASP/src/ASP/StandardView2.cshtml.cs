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
    using Newtonsoft.Json;
    using Dorlavex;
    using Dorlavex.Branding;
    using Shared.Extensions;
    
    #line 1 "..\..\Views\Shared\StandardView2.cshtml"
    using Dorlavex.ViewModels;

    #line default
    #line hidden
    
    #line 2 "..\..\Views\Shared\StandardView2.cshtml"
    using Shared.Web.Extensions;

    #line default
    #line hidden
    
    #line 3 "..\..\Views\Shared\StandardView2.cshtml"
    using System.Web;

    #line default
    #line hidden
    
    #line 4 "..\..\Views\Shared\StandardView2.cshtml"
    using Dorlavex.Extensions;

    #line default
    #line hidden
    
    #line 5 "..\..\Views\Shared\StandardView2.cshtml"
    using Newtonsoft.Json;

    #line default
    #line hidden
    
    #line 6 "..\..\Views\Shared\StandardView2.cshtml"
    using Newtonsoft.Json.Serialization;

    #line default
    #line hidden
    
    #line 7 "..\..\Views\Shared\StandardView2.cshtml"
    using Dorlavex.Branding;

    #line default
    #line hidden
    
    #line 8 "..\..\Views\Shared\StandardView2.cshtml"
    using System.Web.Optimization;

    #line default
    #line hidden
    
    #line 9 "..\..\Views\Shared\StandardView2.cshtml"
    using Shared.Extensions;

    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Mvc.Razor", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/StandardView2.cshtml")]
    public partial class _Page_Views_Shared_StandardView2_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.StandardViewModel2>
    {
        #line hidden
        
        public System.Web.WebPages.HelperResult StringOrNothing(string stringToWrite)
        {

            return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
                
                #line 10 "..\..\Views\Shared\StandardView2.cshtml"
   
    if (string.IsNullOrWhiteSpace(stringToWrite)) {
        
                        #line default
                        #line hidden
WriteLiteralTo(@__razor_helper_writer, "        ");
WriteLiteralTo(@__razor_helper_writer, "null");
WriteLiteralTo(@__razor_helper_writer, "\r\n");

            
            #line 13 "..\..\Views\Shared\StandardView2.cshtml"
        return;
    }

    
                        #line default
                        #line hidden
WriteLiteralTo(@__razor_helper_writer, "        ");
WriteLiteralTo(@__razor_helper_writer, "\"");

            
            #line 16 "..\..\Views\Shared\StandardView2.cshtml"
WriteTo(@__razor_helper_writer, stringToWrite);

            
            #line default
            #line hidden
WriteLiteralTo(@__razor_helper_writer, "\"");
WriteLiteralTo(@__razor_helper_writer, "\r\n");

            
            #line 17 "..\..\Views\Shared\StandardView2.cshtml"
    
}
);

        }
        public _Page_Views_Shared_StandardView2_cshtml()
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


            
            #line 18 "..\..\Views\Shared\StandardView2.cshtml"
  
    Layout = null;
    var brandProvider = new ConstantBrandProvider();
    var brand = brandProvider.GetBrand();


            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("\r\n<!DOCTYPE html>\r\n<html>\r\n<head>\r\n");

WriteLiteral("    ");


            
            #line 27 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.Partial("_Meta2", Model));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <title>");


            
            #line 29 "..\..\Views\Shared\StandardView2.cshtml"
Write(Model.Title);

            
            #line default
            #line hidden
WriteLiteral("</title>\r\n");

WriteLiteral("    ");


            
            #line 30 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.Partial("_HeapAnalytics"));

            
            #line default
            #line hidden
WriteLiteral("\r\n</head>\r\n<body>\r\n    <div");

WriteLiteral(" id=\"app-root\"");

WriteLiteral("></div>\r\n</body>\r\n<script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 783), Tuple.Create("\"", 822)
            
            #line 33 "..\..\Views\Shared\StandardView2.cshtml"
, Tuple.Create(Tuple.Create("", 791), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current)
            
            #line default
            #line hidden
, 791), false)
);

WriteLiteral(">\r\n    var _PAGE_PROPERTIES = {\r\n        title: \"");

            
            #line 35 "..\..\Views\Shared\StandardView2.cshtml"
          Write(HttpUtility.JavaScriptStringEncode(Model.Title));

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        brand: \"");

            
            #line 36 "..\..\Views\Shared\StandardView2.cshtml"
           Write(brand.Name);

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        encodedDynamicLogo: ");

            
            #line 37 "..\..\Views\Shared\StandardView2.cshtml"
                       Write(StringOrNothing(Model.DynamicLogo));

            
            #line default
            #line hidden
WriteLiteral(",\r\n        dorlavexUrl: \"");

            
            #line 38 "..\..\Views\Shared\StandardView2.cshtml"
               Write(Model.DorlavexURL);

            
            #line default
            #line hidden
WriteLiteral("\"\r\n    };\r\n\r\n      ");

            
            #line 41 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n        var _PAGE_DATA = ");

            
            #line 44 "..\..\Views\Shared\StandardView2.cshtml"
                   Write(Html.SafelyBootstrapJsonString(JsonConvert.SerializeObject(Model.KeyValues, Formatting.None, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() })));

            
            #line default
            #line hidden
WriteLiteral(";\r\n</script>\r\n");

            
            #line 46 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.Partial("_UserPilot"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 47 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.RenderScriptBundle(Model.EntryPointBundle + "-js2"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 48 "..\..\Views\Shared\StandardView2.cshtml"
Write(Scripts.Render(Url.Action(
        "LangResources", "Home", new { bundleType = "", v = "24.4.9.2", culture = LanguageHelper.GetCurrentCulture() })
    ));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 51 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.AntiForgeryToken());

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 52 "..\..\Views\Shared\StandardView2.cshtml"
Write(Html.Partial("_AntiForgery"));

            
            #line default
            #line hidden
WriteLiteral("\r\n</html>");

        }
    }
}
#pragma warning restore 1591
