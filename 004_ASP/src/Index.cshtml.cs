namespace ASP
{
    using System;
    using System.Dynamic;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using Dorlavex;
    using Dorlavex.Extensions;
    using Shared.Web.Extensions;
    using System.Web.Helpers;
    
    #line 1 "..\..\Views\Query\Index.cshtml"
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Query\Index.cshtml"
    
    #line default
    #line hidden
    #line 3 "..\..\Views\Query\Index.cshtml"
    
    #line default
    #line hidden
    using System.Runtime.CompilerServices;
    
    #line 4 "..\..\Views\Query\Index.cshtml"
    using System.Web.Helpers;
    
    #line default
    #line hidden
    #line 5 "..\..\Views\Query\Index.cshtml"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Query/Index.cshtml")]
    public class _Page_Views_Query_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.QueryViewModel>
    {
        public _Page_Views_Query_Index_cshtml()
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
            
            #line 7 "..\..\Views\Query\Index.cshtml"
  
    ViewBag.Title = Model.Title;
    ViewBag.Header = ViewBag.Title;
    ViewBag.SecondaryHeader = Model.SecondaryTitle;
    ViewBag.InitialQueryIsAlert = Model.InitialQueryIsAlert;
    ViewBag.IsFinanceDatabase = Model.IsFinanceDatabase;
    ViewBag.EnableGoToDesign = Model.ActionMenuOverrides.EnableGoToDesign && Model.DatabaseIsDesigned;
    var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();

    var isOnCloud = appContext.IsOnCloud;
    var user = appContext.Master.User;
    var subdomain = appContext.Subdomain;

    var hasFinancialStatementsLicence = appContext.Master.LicenceSettings.Licence_Financial_Statements;
    var hasMangeStatementPermission = hasFinancialStatementsLicence && (appContext.Master.ProfileSettings.GetAllForProfile(user.ProfileID ?? 0).SingleOrDefault(p => p.Name == "FinancialStatements_ManageCustomStatements")?.Value ?? false);

    var renderFsAppFavourite = Model.FSAppFavourite != null;

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            DefineSection("stylesheets", () => {
                WriteLiteral("\r\n");
                
                #line 27 "..\..\Views\Query\Index.cshtml"
    
                
                #line default
                #line hidden
                
                #line 27 "..\..\Views\Query\Index.cshtml"
      
        if (renderFsAppFavourite)
        {

            
            #line default
            #line hidden
            
            #line 30 "..\..\Views\Query\Index.cshtml"
       Write(Html.Raw(Model.FSAppFavourite.Head));

            
            #line default
            #line hidden
            
            #line 30 "..\..\Views\Query\Index.cshtml"
                          
            
            #line default
            #line hidden
            
            #line 30 "..\..\Views\Query\Index.cshtml"
                                        Write(Html.Raw(Model.FSAppFavourite.Body));
        }

            
            #line default
            #line hidden
            WriteLiteral("    ");
            
            #line 32 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderStylesheetBundle("query"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n\r\n");
            
            #line 36 "..\..\Views\Query\Index.cshtml"
    
            
            #line default
            #line hidden
            
            #line 36 "..\..\Views\Query\Index.cshtml"
     if (Model.Genie != null) {

            
            #line default
            #line hidden
            WriteLiteral("        <script");
            
            #line 36 "..\..\Views\Query\Index.cshtml"
                WriteAttribute("nonce", Tuple.Create(" nonce=\"", 1615), Tuple.Create("\"", 1654)
            
            #line 36 "..\..\Views\Query\Index.cshtml"
, Tuple.Create(Tuple.Create("", 1623), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
            
            #line 36 "..\..\Views\Query\Index.cshtml"
                           , 1623), false)
);

            
            #line default
            #line hidden
            WriteLiteral(">\r\n            window.FEDERATED_API_URL = \"");
            
            #line 37 "..\..\Views\Query\Index.cshtml"
                                   Write(appContext.Settings.FederatedApiUrl);

            
            #line default
            #line hidden
            WriteLiteral("\";\r\n            window.genie = {\r\n                subdomain: \"");
            
            #line 39 "..\..\Views\Query\Index.cshtml"
                       Write(Model.Genie.Subdomain);

            
            #line default
            #line hidden
            WriteLiteral("\",\r\n                organisation_name: \"");
            
            #line 40 "..\..\Views\Query\Index.cshtml"
                               Write(Model.Genie.OrganisationName);

            
            #line default
            #line hidden
            WriteLiteral("\"\r\n            }\r\n        </script>\r\n");
            
            #line 43 "..\..\Views\Query\Index.cshtml"
        Write(Html.Raw(Model.Genie.Head));

            
            #line default
            #line hidden
            
            #line 43 "..\..\Views\Query\Index.cshtml"
                      Write(Html.Raw(Model.Genie.Body));
    }

            
            #line default
            #line hidden
            
            #line 45 "..\..\Views\Query\Index.cshtml"

        }

);
            DefineSection("scripts", () => {
                WriteLiteral("\r\n");
                
                #line 48 "..\..\Views\Query\Index.cshtml"
    
                
                #line default
                #line hidden
                
                #line 48 "..\..\Views\Query\Index.cshtml"
      
        if (isOnCloud && user != null && user.ID != 0)
        {
            var userJsIdentifier = subdomain + "_" + user.ID;
            var licence_financialStatements_database = Model.IsFinanceDatabase && hasFinancialStatementsLicence;

            
            #line default
            #line hidden
            WriteLiteral("            <script");
            
            #line 53 "..\..\Views\Query\Index.cshtml"
                WriteAttribute("nonce", Tuple.Create(" nonce=\"", 2370), Tuple.Create("\"", 2409)
            
            #line 53 "..\..\Views\Query\Index.cshtml"
, Tuple.Create(Tuple.Create("", 2378), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
            
            #line 53 "..\..\Views\Query\Index.cshtml"
                           , 2378), false)
);

            
            #line default
            #line hidden
            WriteLiteral(">\r\n                userpilot.identify(\"");
            
            #line 54 "..\..\Views\Query\Index.cshtml"
                               Write(userJsIdentifier);

            
            #line default
            #line hidden
            WriteLiteral("\", {\r\n                    licence_financialStatements_database: \"");
            
            #line 55 "..\..\Views\Query\Index.cshtml"
                                                      Write(licence_financialStatements_database);

            
            #line default
            #line hidden
            WriteLiteral("\",\r\n                    licence_financialStatements_manage_custom_statement: \"");
            
            #line 56 "..\..\Views\Query\Index.cshtml"
                                                                   Write(hasMangeStatementPermission);

            
            #line default
            #line hidden
            WriteLiteral("\",\r\n                });\r\n            </script>\r\n");
            
            #line 59 "..\..\Views\Query\Index.cshtml"
        }
    

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 62 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("query-js2"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 63 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("models-dashboard"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 64 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("models-queryXml"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 65 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("chart-api"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 66 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("models-dataSources"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 67 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("models-collaboration"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 68 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("views-shared-query"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 69 "..\..\Views\Query\Index.cshtml"
Write(Html.RenderScriptBundle("views-query-index"));

            
            #line default
            #line hidden
            WriteLiteral("\r\n\r\n\r\n    <script");
            
            #line 72 "..\..\Views\Query\Index.cshtml"
        WriteAttribute("nonce", Tuple.Create(" nonce=\"", 3130), Tuple.Create("\"", 3169)
            
            #line 72 "..\..\Views\Query\Index.cshtml"
, Tuple.Create(Tuple.Create("", 3138), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
            
            #line 72 "..\..\Views\Query\Index.cshtml"
           , 3138), false)
);

            
            #line default
            #line hidden
            WriteLiteral(" type=\"text/javascript\"");
            WriteLiteral(">\r\n");
            WriteLiteral("        ");
            
            #line 73 "..\..\Views\Query\Index.cshtml"
   Write(Html.UnescapeHtmlForSafelyBootstrappedJsonStringFunction());

            
            #line default
            #line hidden
            WriteLiteral("\r\n\r\n        var QUERY = ");
            
            #line 75 "..\..\Views\Query\Index.cshtml"
               Write(Html.SafelyBootstrapJsonString(Model.QueryJson));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var USERDATABASEMETADATA = ");
            
            #line 76 "..\..\Views\Query\Index.cshtml"
                               Write(Html.SafelyBootstrapJsonString(Model.DatabaseMetadata));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var QUERYVIEWMETADATA = ");
            
            #line 77 "..\..\Views\Query\Index.cshtml"
                              Write(Html.SafelyBootstrapJsonString(Model.QueryViewMetadata.ToJson(Newtonsoft.Json.Formatting.None)));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var DATABASE_STATUS = ");
            
            #line 78 "..\..\Views\Query\Index.cshtml"
                            Write(Html.SafelyBootstrapJsonString(Model.DatabaseStatusProps.ToJson(Newtonsoft.Json.Formatting.None)));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var DECIMAL_SEPARATOR = \"");
            
            #line 79 "..\..\Views\Query\Index.cshtml"
                            Write(Html.Raw(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

            
            #line default
            #line hidden
            WriteLiteral("\";\r\n        var DESIGNER_DB = ");
            
            #line 80 "..\..\Views\Query\Index.cshtml"
                     Write(Html.Raw(Model.DatabaseIsDesigned.ToString().ToLower()));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var LAST_OPENED = \"");
            
            #line 81 "..\..\Views\Query\Index.cshtml"
                       Write(Html.Raw(Model.LastOpened.ToString("o")));

            
            #line default
            #line hidden
            WriteLiteral("\"; ");
            WriteLiteral("\r\n        var ACTION_MENU_OVERRIDES = ");
            
            #line 82 "..\..\Views\Query\Index.cshtml"
                                Write(Html.SafelyBootstrapJsonString(Model.ActionMenuOverrides.ToJson(Newtonsoft.Json.Formatting.None)));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var IS_EXTERNALLY_SHARED = ");
            
            #line 83 "..\..\Views\Query\Index.cshtml"
                             Write(Html.Raw(Model.IsExternallyShared.ToString().ToLower()));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var FAVOURITE_OWNER_ID = \"");
            
            #line 84 "..\..\Views\Query\Index.cshtml"
                            Write(Html.Raw(Model.OwnerID.HasValue ? appContext.GlobalIdentifierLookup.ToGlobalId<Dorlavex.Identity.UserId>(Model.OwnerID.Value) : "-1"));

            
            #line default
            #line hidden
            WriteLiteral("\";\r\n        var INITIAL_QUERY_IS_ALERT = ");
            
            #line 85 "..\..\Views\Query\Index.cshtml"
                               Write(Html.Raw(Model.InitialQueryIsAlert.ToString().ToLower()));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n        var USER_LANGUAGE = \"");
            
            #line 86 "..\..\Views\Query\Index.cshtml"
                         Write(Html.Raw(Model.UserDatabase.User.Language));

            
            #line default
            #line hidden
            WriteLiteral("\";\r\n\r\n");
            
            #line 88 "..\..\Views\Query\Index.cshtml"
    
            
            #line default
            #line hidden
            
            #line 88 "..\..\Views\Query\Index.cshtml"
      
        if (Model.IsCustomMode && Model.QuerySource == "Favourite")
        {

            
            #line default
            #line hidden
            WriteLiteral("            ");
            WriteLiteral("dorlavex.query.CustomModeOriginalQuery = { xml: new dorlavex.Xml(_.cloneDeep(QUERY), _.cloneDeep(USERDATABASEMETADATA)) };\r\n");
            
            #line 90 "..\..\Views\Query\Index.cshtml"
        }
    

            
            #line default
            #line hidden
            WriteLiteral("\r\n        var IS_QUERY_PAGE = true;\r\n        var FS_APP_FAVOURITE;\r\n");
            
            #line 94 "..\..\Views\Query\Index.cshtml"
      
        if (renderFsAppFavourite)
        {

            
            #line default
            #line hidden
            WriteLiteral("            ");
            WriteLiteral("FS_APP_FAVOURITE = ");
            
            #line 96 "..\..\Views\Query\Index.cshtml"
                      Write(Html.SafelyBootstrapJsonString(Model.FSAppFavourite.ToJson()));

            
            #line default
            #line hidden
            WriteLiteral(";\r\n");
            
            #line 97 "..\..\Views\Query\Index.cshtml"
        }
    

            
            #line default
            #line hidden
            WriteLiteral("    </script>\r\n\r\n    <script");
            
            #line 100 "..\..\Views\Query\Index.cshtml"
        WriteAttribute("nonce", Tuple.Create(" nonce=\"", 4988), Tuple.Create("\"", 5027)
            
            #line 100 "..\..\Views\Query\Index.cshtml"
, Tuple.Create(Tuple.Create("", 4996), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
            
            #line 100 "..\..\Views\Query\Index.cshtml"
           , 4996), false)
);

            
            #line default
            #line hidden
            WriteLiteral(">\r\n        window.addEventListener('load', function () {\r\n            const giveFeedbackContainer = document.getElementById('giveFeedbackContainer');\r\n            if (giveFeedbackContainer) {\r\n                dorlavex.js2.react.mount(giveFeedbackContainer, dorlavex.js2.react.queryPage.giveFeedback)\r\n            }\r\n        });\r\n    </script>\r\n");
            
            #line 108 "..\..\Views\Query\Index.cshtml"

        }
    
);
            WriteLiteral("\r\n");
            
            #line 109 "..\..\Views\Query\Index.cshtml"
Write(UI.CollabPanel());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            
            #line 110 "..\..\Views\Query\Index.cshtml"
 if (renderFsAppFavourite)
{

            
            #line default
            #line hidden
            WriteLiteral("    <div");
            WriteLiteral(" id=\"root\"");
            WriteLiteral("></div>\r\n");
            
            #line 112 "..\..\Views\Query\Index.cshtml"
}
else 
{

            
            #line default
            #line hidden
            WriteLiteral("    <div");
            WriteLiteral(" id=\"query\"");
            WriteLiteral(">");
            
            #line 113 "..\..\Views\Query\Index.cshtml"
                        Write(Html.Partial("_Query", Model));

            
            #line default
            #line hidden
            WriteLiteral("</div>\r\n");
            
            #line 114 "..\..\Views\Query\Index.cshtml"
}

            
            #line default
            #line hidden
            DefineSection("dialogs", () => {
                WriteLiteral("\r\n    ");
            WriteLiteral("\r\n");
            
            #line 117 "..\..\Views\Query\Index.cshtml"
     if (Model.Profile.SaveDashboard)
    {

            
            #line default
            #line hidden
            
            #line 119 "..\..\Views\Query\Index.cshtml"
   Write(Dialog.Dashboard_AddQuery());

            
            #line default
            #line hidden
            
            #line 119 "..\..\Views\Query\Index.cshtml"
                                    
    }

            
            #line default
            #line hidden
            WriteLiteral("    ");
            
            #line 121 "..\..\Views\Query\Index.cshtml"
Write(Dialog.Information());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            
            #line 122 "..\..\Views\Query\Index.cshtml"
     if (Model.Profile.Search)
    {

            
            #line default
            #line hidden
            
            #line 124 "..\..\Views\Query\Index.cshtml"
   Write(Dialog.AdvancedSearch());

            
            #line default
            #line hidden
            
            #line 124 "..\..\Views\Query\Index.cshtml"
                                
    }

            
            #line default
            #line hidden
            WriteLiteral("    ");
            
            #line 125 "..\..\Views\Query\Index.cshtml"
Write(Dialog.Format());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 126 "..\..\Views\Query\Index.cshtml"
Write(Dialog.Value());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 127 "..\..\Views\Query\Index.cshtml"
Write(Dialog.Choose(Html));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 128 "..\..\Views\Query\Index.cshtml"
Write(Dialog.CustomProperties());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            WriteLiteral("    ");
            
            #line 129 "..\..\Views\Query\Index.cshtml"
Write(Dialog.CustomExport());

            
            #line default
            #line hidden
            WriteLiteral("\r\n");
            
            #line 130 "..\..\Views\Query\Index.cshtml"
     if (Model.Profile.FormatMeasures)
    {

            
            #line default
            #line hidden
            
            #line 132 "..\..\Views\Query\Index.cshtml"
   Write(Dialog.MeasuresFormatting());

            
            #line default
            #line hidden
            
            #line 132 "..\..\Views\Query\Index.cshtml"
                                    
        
            
            #line default
            #line hidden
            
            #line 133 "..\..\Views\Query\Index.cshtml"
   Write(Template.Measure_Format(Url));

            
            #line default
            #line hidden
            
            #line 133 "..\..\Views\Query\Index.cshtml"
                                    
        
            
            #line default
            #line hidden
            
            #line 134 "..\..\Views\Query\Index.cshtml"
   Write(Dialog.MeasuresFormattingStringBuilder());

            
            #line default
            #line hidden
            
            #line 134 "..\..\Views\Query\Index.cshtml"
                                                 
    }

            
            #line default
            #line hidden
});
        }
    }
}
#pragma warning restore 1591
