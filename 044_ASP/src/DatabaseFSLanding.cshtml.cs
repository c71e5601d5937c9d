#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.IO;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Principal;
    using Microsoft.CSharp.RuntimeBinder;
    using BindingFlags = System.Reflection.BindingFlags;

    using System.Web;
    using System.Web.WebPages;
    
    using Array = System.Array;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.UI;
    using System.Xml.Serialization;
    
    using IHtmlString = System.Web.IHtmlString;

        using Dorlavex.Extensions;
        using Shared.Web.Extensions;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Web.Razor", "4.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/DatabaseFSLanding.cshtml")]
    public class _Page_Views_Home_DatabaseFSLanding_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.FSAppViewModel>
    {
        public _Page_Views_Home_DatabaseFSLanding_cshtml()
        {
        }
        #line 1 "..\..\Views\Home\DatabaseFSLanding.cshtml"

    protected global_asax ApplicationInstance {
        get {
            return (global_asax)Context.ApplicationInstance;
        }
    }

#line default
#line hidden

        public override void Execute()
        {
WriteLiteral("\r\n");





#line 2 "..\..\Views\Home\DatabaseFSLanding.cshtml"
 

    var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();
    var isOnCloud = appContext.IsOnCloud;

    var user = appContext.Master.User;
    var subdomain = appContext.Subdomain;

    var pageIcon = @"ico-database";
    var databaseName = Newtonsoft.Json
        .JsonConvert
        .DeserializeObject<Dictionary<string, object>>(Model.UserDatabaseMetadataJson)["Name"];

    ViewBag.Title = Model.PageTitle;
    ViewBag.Header = databaseName;
    ViewBag.HeaderIcon = pageIcon;

    ViewBag.IsFinanceDatabase = true;
    ViewBag.EnableGoToDesign = Model.ActionMenuOverrides.EnableGoToDesign && Model.DatabaseIsDesigned;

#line default
#line hidden
WriteLiteral("\r\n\r\n");

            
            #line 25 "..\..\Views\Home\DatabaseFSLanding.cshtml"
  
    DefineSection("stylesheets", () =>
    {

#line default
#line hidden
WriteLiteral("\r\n");
WriteLiteral("    ");

            
            #line 27 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.Raw(Model.Head));

#line default
#line hidden
WriteLiteral("\r\n");
WriteLiteral("    ");

            
            #line 28 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderStylesheetBundle("query"));

#line default
#line hidden
WriteLiteral("\r\n");

});
            
            #line 29 "..\..\Views\Home\DatabaseFSLanding.cshtml"
  
    

#line default
#line hidden
WriteLiteral(@"
<div id=""root""></div>

");

            
            #line 32 "..\..\Views\Home\DatabaseFSLanding.cshtml"
  
    DefineSection("scripts", () =>
    {

#line default
#line hidden
WriteLiteral("\r\n");

            
            #line 34 "..\..\Views\Home\DatabaseFSLanding.cshtml"
         if (isOnCloud && user != null && user.ID != 0)
        {
            var accountId = subdomain + "_" + user.ID;
            

#line default
#line hidden
WriteLiteral("            <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 1243), Tuple.Create("\"", 1282)
            
            #line 37 "..\..\Views\Home\DatabaseFSLanding.cshtml"
, Tuple.Create(Tuple.Create("", 1251), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current)
            
            #line default
            #line hidden
, 1251), false)
);

WriteLiteral(">\r\n                userpilot.identify(\"");

            
            #line 38 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                              Write(accountId);

#line default
#line hidden
WriteLiteral("\", {\r\n                    licence_financialStatements_database: \"");

            
            #line 39 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                                                     Write(true);

#line default
#line hidden
WriteLiteral("\",\r\n                    licence_financialStatements_manage_custom_statement: \"");

            
            #line 40 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                                                                                      Write(Model.HasMangeStatementPermission);

#line default
#line hidden
WriteLiteral("\",\r\n                });\r\n            </script>\r\n");

            
            #line 43 "..\..\Views\Home\DatabaseFSLanding.cshtml"
        }
    

#line default
#line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("    ");

            
            #line 45 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("query-js2"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 46 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("models-dashboard"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 47 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("models-queryXml"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 48 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("chart-api"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 49 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("models-dataSources"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 50 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("models-collaboration"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 51 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("views-shared-query"));

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 52 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.RenderScriptBundle("views-fs-app-index"));

#line default
#line hidden
WriteLiteral("\r\n");



WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 1987), Tuple.Create("\"", 2026)
            
            #line 55 "..\..\Views\Home\DatabaseFSLanding.cshtml"
, Tuple.Create(Tuple.Create("", 1995), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current)
            
            #line default
            #line hidden
, 1995), false)
);

WriteLiteral(" type=\"text/javascript\">\r\n        ");

            
            #line 56 "..\..\Views\Home\DatabaseFSLanding.cshtml"
   Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

#line default
#line hidden
WriteLiteral(";\r\n        var ACTION_MENU_OVERRIDES = ");

            
            #line 57 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                                Write(Html.SafelyBootstrapJsonString(Model.ActionMenuOverrides.ToJson()));

#line default
#line hidden
WriteLiteral(";\r\n        var DESIGNER_DB = ");

            
            #line 58 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                    Write(Html.Raw(Model.DatabaseIsDesigned.ToString().ToLower()));

#line default
#line hidden
WriteLiteral(";\r\n        var USERDATABASEMETADATA = ");

            
            #line 59 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                              Write(Html.SafelyBootstrapJsonString(Model.UserDatabaseMetadataJson));

#line default
#line hidden
WriteLiteral(";\r\n        var QUERY = ");

            
            #line 60 "..\..\Views\Home\DatabaseFSLanding.cshtml"
               Write(Html.SafelyBootstrapJsonString(Model.QueryJson));

#line default
#line hidden
WriteLiteral(";\r\n        var QUERYVIEWMETADATA = ");

            
            #line 61 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                          Write(Html.SafelyBootstrapJsonString(Model.QueryViewMetadataJson));

#line default
#line hidden
WriteLiteral(";\r\n        var DATABASE_STATUS = ");

            
            #line 62 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                        Write(Html.SafelyBootstrapJsonString(Model.DatabaseStatusProps.ToJson()));

#line default
#line hidden
WriteLiteral(";\r\n    </script>\r\n\r\n");

WriteLiteral("    ");

            
            #line 65 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Html.Raw(Model.Body));

#line default
#line hidden
WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 2736), Tuple.Create("\"", 2775)
            
            #line 66 "..\..\Views\Home\DatabaseFSLanding.cshtml"
, Tuple.Create(Tuple.Create("", 2744), Tuple.Create<System.Object, System.Int32>(Shared.Web.Extensions.HttpExtensions.GetNonce(System.Web.HttpContext.Current)
            
            #line default
            #line hidden
, 2744), false)
);

WriteLiteral(" type=\"module\">\r\n        bootstrapFSApp({\r\n            user: ");

            
            #line 68 "..\..\Views\Home\DatabaseFSLanding.cshtml"
         Write(Html.SafelyBootstrapJsonString(Model.UserJson));

#line default
#line hidden
WriteLiteral(",\r\n            userDatabaseMetadata: ");

            
            #line 69 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                     Write(Html.SafelyBootstrapJsonString(Model.UserDatabaseMetadataJson));

#line default
#line hidden
WriteLiteral(",\r\n            queryViewMetadata: ");

            
            #line 70 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                    Write(Html.SafelyBootstrapJsonString(Model.QueryViewMetadataJson));

#line default
#line hidden
WriteLiteral(",\r\n            queryXml: ");

            
            #line 71 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                 Write(Html.SafelyBootstrapJsonString(Model.QueryJson));

#line default
#line hidden
WriteLiteral(",\r\n            settings: ");

            
            #line 72 "..\..\Views\Home\DatabaseFSLanding.cshtml"
                  Write(Html.SafelyBootstrapJsonString(Model.SettingsJson));

#line default
#line hidden
WriteLiteral(",\r\n        });\r\n        window.addEventListener('load', function () {\r\n            const" +
" giveFeedbackContainer = document.getElementById('giveFeedbackContainer');\r\n " +
"           if (giveFeedbackContainer) {\r\n                dorlavex.js2.react.mo" +
"unt(giveFeedbackContainer, dorlavex.js2.react.financialStatements.giveFeedback)" +
"\r\n            }\r\n        });\r\n    </script>\r\n");

});

DefineSection("dialogs", () =>
    {

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 81 "..\..\Views\Home\DatabaseFSLanding.cshtml"
Write(Dialog.Dashboard_AddQuery());

#line default
#line hidden
WriteLiteral("\r\n");

});
        }
    }
}
#pragma warning restore 1591
