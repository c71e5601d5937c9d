namespace ASP {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Security.Authentication;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 4 "..\..\Views\Shared\_Dashboard.cshtml"
    using System.Drawing.Drawing2D;
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\Shared\_Dashboard.cshtml"
    using System.IO;
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 7 "..\..\Views\Shared\_Dashboard.cshtml"
    using System.Data.SqlClient;
    
    #line default
    #line hidden
    
    #line 8 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 9 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 10 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 11 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 13 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 14 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.Extensions;
    
    #line default
    #line hidden
    
    #line 15 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 16 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 17 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 18 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 19 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 20 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 21 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.Models.Master;
    
    #line default
    #line hidden
    
    #line 22 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 23 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 24 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 25 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    
    #line 26 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 27 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 28 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.Query;
    
    #line default
    #line hidden
    
    #line 29 "..\..\Views\Shared\_Dashboard.cshtml"
    using Shared.Extensions;
    
    #line default
    #line hidden
    
    #line 30 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.SharedModels;
    
    #line default
    #line hidden
    
    #line 31 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 32 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 33 "..\..\Views\Shared\_Dashboard.cshtml"
    using Shared.Web.Utilities;
    
    #line default
    #line hidden
    
    #line 34 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 35 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 36 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 37 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 38 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 39 "..\..\Views\Shared\_Dashboard.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    
    #line 40 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 41 "..\..\Views\Shared\_Dashboard.cshtml"
    using CSharpFunctionalExtensions;
    
    #line default
    #line hidden
    
    #line 42 "..\..\Views\Shared\_Dashboard.cshtml"
    using Newtonsoft.Json;
    
    #line default
    #line hidden
    
    #line 43 "..\..\Views\Shared\_Dashboard.cshtml"
    
    #line default
    #line hidden
    
    #line 44 "..\..\Views\Shared\_Dashboard.cshtml"
    using Microsoft.VisualBasic;
    
    #line default
    #line hidden
    
    #line 1 "..\..\Views\_ViewImports.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\_ViewImports.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_Dashboard.cshtml")]
    public class _Page_Views_Shared__Dashboard_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.DashboardViewModel> {
        public _Page_Views_Shared__Dashboard_cshtml() {
        }
        protected global_asax ApplicationInstance {
            get { return ((global_asax)(Context.ApplicationInstance)); }
        }
        public override void Execute() {
WriteLiteral("\r\n");


            
            #line 46 "..\..\Views\Shared\_Dashboard.cshtml"
  
    var master = DorlavexMaster.Instance();
    var user = master.User;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<div");

WriteLiteral(" id=\"dashboard\"");

WriteLiteral(" class=\"no-select loading-overlay\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"sohostd-bold\"");

WriteLiteral("><span> </span></div>\r\n    <div");

WriteLiteral(" id=\"dashboard-print-header\"");

WriteLiteral(" class=\"no-screen\"");

WriteLiteral(">\r\n        <img");

WriteAttribute("src", Tuple.Create(" src=\"", 460), Tuple.Create("\"", 492)
, Tuple.Create(Tuple.Create("", 466), Tuple.Create<System.Object, System.Int32>(Url.Images().BannerLogo(null)
, 466), false)
);

WriteLiteral(" />\r\n        <div");

WriteLiteral(" class=\"dashboard-print-header-right\"");

WriteLiteral(">\r\n            <p>");

            
            #line 55 "..\..\Views\Shared\_Dashboard.cshtml"
          Write(Model.Name);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p>");

            
            #line 56 "..\..\Views\Shared\_Dashboard.cshtml"
          Write(Model.UserDisplayName);

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n            <p>");

            
            #line 57 "..\..\Views\Shared\_Dashboard.cshtml"
          Write(DateTime.Now.ToDorlavexDateString());

            
            #line default
            #line hidden
WriteLiteral("</p>\r\n        </div>\r\n        <hr />\r\n    </div>\r\n    <div");

WriteLiteral(" id=\"dashboard-header\"");

WriteLiteral(" class=\"dashboard-presentation-header\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"toolbar left\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" data-id=\"divFocusResetContainer\"");

WriteLiteral("></div>\r\n            <div");

WriteLiteral(" data-id=\"divCustomPeriod\"");

WriteLiteral("></div>\r\n            <div");

WriteLiteral(" data-id=\"divSelections\"");

WriteLiteral("></div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"toolbar right\"");

WriteLiteral(">\r\n");

            
            #line 68 "..\..\Views\Shared\_Dashboard.cshtml"
            
            
            #line default
            #line hidden
            
            #line 68 "..\..\Views\Shared\_Dashboard.cshtml"
             if (!Model.IsEmbedded && !Model.IsExternalView)
            {

            
            #line default
            #line hidden
WriteLiteral("                <div");

WriteLiteral(" class=\"toolbar-buttons\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnEmbedView\"");

WriteAttribute("title", Tuple.Create(" title=\"", 1307), Tuple.Create("\"", 1334)
            
            #line 71 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 1315), Tuple.Create<System.Object, System.Int32>(Language.EmbedView
, 1315), false)
);

WriteLiteral(" data-help=\"Dashboard_EmbedViewButton\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-embed-view ico14\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n\r\n                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-help=\"Dashboard_CustomPeriod\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnPeriod\"");

WriteAttribute("title", Tuple.Create(" title=\"", 1624), Tuple.Create("\"", 1648)
            
            #line 75 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 1632), Tuple.Create<System.Object, System.Int32>(Language.Custom
, 1632), false)
);

WriteLiteral(" data-help=\"Dashboard_CustomPeriodButton\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-period ico14\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n\r\n");

            
            #line 78 "..\..\Views\Shared\_Dashboard.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 78 "..\..\Views\Shared\_Dashboard.cshtml"
                     if (Model.Profile.TimedRefresh)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"btn-group dropdown js-menu\"");

WriteLiteral("\r\n                             data-id=\"menuRefresh\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" class=\"btn btn-default btn-ico dropdown-toggle no-border\"");

WriteLiteral(" data-help=\"Dashboard_TimedRefreshButton\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" data-id=\"title\"");

WriteLiteral(">\r\n                                    <i");

WriteLiteral(" class=\"ico-refresh ico14\"");

WriteLiteral("></i>\r\n                                </div>\r\n                            </button>\r\n                        </div>\r\n");

            
            #line 87 "..\..\Views\Shared\_Dashboard.cshtml"
                    }
                    else
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-help=\"Dashboard_TimedRefreshButton\"");

WriteLiteral(">\r\n                            <a");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteAttribute("href", Tuple.Create(" href=\"", 2590), Tuple.Create("\"", 2653)
            
            #line 90 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 2597), Tuple.Create<System.Object, System.Int32>(Url.Action("Index", "Dashboard", new { Model.ID })
, 2597), false)
);

WriteLiteral("><i");

WriteLiteral(" class=\"ico-refresh\"");

WriteLiteral("></i></a>\r\n                        </div>\r\n");

            
            #line 92 "..\..\Views\Shared\_Dashboard.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("\r\n                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnPrint\"");

WriteAttribute("title", Tuple.Create(" title=\"", 2882), Tuple.Create("\"", 2905)
            
            #line 95 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 2890), Tuple.Create<System.Object, System.Int32>(Language.Print
, 2890), false)
);

WriteLiteral(" data-help=\"Dashboard_Print\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-print ico14\"");

WriteLiteral("></i></button>\r\n                    </div>\r\n\r\n");

            
            #line 98 "..\..\Views\Shared\_Dashboard.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 98 "..\..\Views\Shared\_Dashboard.cshtml"
                     if (Model.IsEditable || Model.IsSharable)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnShare\"");

WriteAttribute("title", Tuple.Create(" title=\"", 3239), Tuple.Create("\"", 3262)
            
            #line 101 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 3247), Tuple.Create<System.Object, System.Int32>(Language.Share
, 3247), false)
);

WriteLiteral(" data-help=\"Dashboard_ShareButton\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-share ico14\"");

WriteLiteral("></i></button>\r\n                        </div>\r\n");

            
            #line 103 "..\..\Views\Shared\_Dashboard.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                    ");

            
            #line 104 "..\..\Views\Shared\_Dashboard.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 104 "..\..\Views\Shared\_Dashboard.cshtml"
                     if (Model.IsEditable)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnDelete\"");

WriteAttribute("title", Tuple.Create(" title=\"", 3608), Tuple.Create("\"", 3632)
            
            #line 107 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 3616), Tuple.Create<System.Object, System.Int32>(Language.Delete
, 3616), false)
);

WriteLiteral(" data-help=\"Dashboard_DeleteButton\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-trash ico14\"");

WriteLiteral("></i></button>\r\n                        </div>\r\n");

            
            #line 109 "..\..\Views\Shared\_Dashboard.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                    ");

            
            #line 110 "..\..\Views\Shared\_Dashboard.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 110 "..\..\Views\Shared\_Dashboard.cshtml"
                     if (Model.Profile.SaveDashboard)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" class=\"btn btn-default btn-ico no-border\"");

WriteLiteral(" data-id=\"btnClone\"");

WriteAttribute("title", Tuple.Create(" title=\"", 3989), Tuple.Create("\"", 4012)
            
            #line 113 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 3997), Tuple.Create<System.Object, System.Int32>(Language.Clone
, 3997), false)
);

WriteLiteral(" data-help=\"Dashboard_CloneButton\"");

WriteLiteral("><i");

WriteLiteral(" class=\"ico-clone ico14\"");

WriteLiteral("></i></button>\r\n                        </div>\r\n");

            
            #line 115 "..\..\Views\Shared\_Dashboard.cshtml"
                    }

            
            #line default
            #line hidden
WriteLiteral("                </div>\r\n");

            
            #line 117 "..\..\Views\Shared\_Dashboard.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("            ");

            
            #line 118 "..\..\Views\Shared\_Dashboard.cshtml"
             if (Model.IsEditable)
            {

            
            #line default
            #line hidden
WriteLiteral("                <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-success\"");

WriteLiteral(" data-id=\"btnNewLine\"");

WriteAttribute("title", Tuple.Create(" title=\"", 4348), Tuple.Create("\"", 4373)
            
            #line 121 "..\..\Views\Shared\_Dashboard.cshtml"
, Tuple.Create(Tuple.Create("", 4356), Tuple.Create<System.Object, System.Int32>(Language.NewLine
, 4356), false)
);

WriteLiteral(" data-help=\"Dashboard_NewLineButton\"");

WriteLiteral(" data-help-position=\"bottom bottom-right\"");

WriteLiteral(">");

            
            #line 121 "..\..\Views\Shared\_Dashboard.cshtml"
                                                                                                           Write(Language.Line);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n                </div>\r\n");

WriteLiteral("                <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-id=\"dsNewWidget\"");

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-success dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" data-help=\"Dashboard_WidgetDropSelect\"");

WriteLiteral(" data-help-position=\"bottom bottom-right\"");

WriteLiteral(">");

            
            #line 126 "..\..\Views\Shared\_Dashboard.cshtml"
                                                                                                                                                                              Write(Language.Widget);

            
            #line default
            #line hidden
WriteLiteral(" <span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span></button>\r\n                    <ul");

WriteLiteral(" class=\"dropdown-menu pull-right\"");

WriteLiteral(">\r\n                        <li");

WriteLiteral(" data-value=\"Query\"");

WriteLiteral(" data-help=\"Dashboard_WidgetType_Widget\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral("><a>");

            
            #line 128 "..\..\Views\Shared\_Dashboard.cshtml"
                                    Write(Language.Query);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                        <li");

WriteLiteral(" data-value=\"List\"");

WriteLiteral(" data-help=\"Dashboard_WidgetType_List\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral("><a>");

            
            #line 129 "..\..\Views\Shared\_Dashboard.cshtml"
                                   Write(Language.List);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                        <li");

WriteLiteral(" data-value=\"Nested\"");

WriteLiteral(" data-help=\"Dashboard_WidgetType_NestedTable\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral("><a>");

            
            #line 130 "..\..\Views\Shared\_Dashboard.cshtml"
                                     Write(Language.NestedTable);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                        <li");

WriteLiteral(" data-value=\"Text\"");

WriteLiteral(" data-help=\"Dashboard_WidgetType_Text\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral("><a>");

            
            #line 131 "..\..\Views\Shared\_Dashboard.cshtml"
                                   Write(Language.Text);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                        <li");

WriteLiteral(" data-value=\"Url\"");

WriteLiteral(" data-help=\"Dashboard_WidgetType_URL\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral("><a>");

            
            #line 132 "..\..\Views\Shared\_Dashboard.cshtml"
                                  Write(Language.URL);

            
            #line default
            #line hidden
WriteLiteral("</a></li>\r\n                    </ul>\r\n                </div>\r\n");

            
            #line 134 "..\..\Views\Shared\_Dashboard.cshtml"
            }

            
            #line default
            #line hidden
WriteLiteral("        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" id=\"dashboard-body\"");

WriteLiteral(">\r\n        <ul");

WriteLiteral(" id=\"dashboard-lines\"");

WriteLiteral("></ul>\r\n    </div>\r\n</div>\r\n\r\n");

            
            #line 141 "..\..\Views\Shared\_Dashboard.cshtml"
Write(UI.DashboardTemplates(user?.Profile, master.IsSMTPAvailable));

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
