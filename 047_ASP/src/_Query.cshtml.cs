#pragma warning disable 1591

namespace ASP
{
    using Dorlavex.Extensions;
    using Dorlavex.Models;
    using Dorlavex.MultiLingual.LanguageResources;
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.UI;
    using Shared.Web.Extensions;
    
    #line 1 "..\..\Views\Shared\_Query.cshtml"
    
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Shared\_Query.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\Shared\_Query.cshtml"
    using Dorlavex.Master;
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\Shared\_Query.cshtml"
    using Dorlavex.Models;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_Query.cshtml")]
    public class _Page_Views_Shared__Query_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Models.QueryViewModel>
    {
        public _Page_Views_Shared__Query_cshtml()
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
WriteLiteral("<div");

WriteAttribute("class", Tuple.Create(" class=\"", 178), Tuple.Create("\"", 259)
, Tuple.Create(Tuple.Create("", 186), Tuple.Create("query-container", 186), true)

, Tuple.Create(Tuple.Create(" ", 201), Tuple.Create<System.Object, System.Int32>(Model.Profile.ChangeDimension ? "" : "hide-dimensions"
, 202), false)
);

WriteLiteral(">\r\n<div");

WriteLiteral(" id=\"toolbar\"");

WriteLiteral(" class=\"query-toolbars\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"query-toolbar\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"form-inline toolbar ribbon vertical-middle-container\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"vertical-middle\"");

WriteLiteral(">\r\n");

            
            #line 10 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Genie != null)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" id=\"genieButtonContainer\"");

WriteLiteral("></div>\r\n");

            
            #line 12 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 13 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.CanDebug)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group break\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico\"");

WriteLiteral(" id=\"btnDebug\"");

WriteAttribute("title", Tuple.Create(" title=\"", 783), Tuple.Create("\"", 806)
, Tuple.Create(Tuple.Create("", 791), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Debug
, 791), false)
);

WriteLiteral(">\r\n                            <i");

WriteLiteral(" class=\"ico-debug \"");

WriteLiteral("></i>\r\n                        </button>\r\n                    </div>\r\n");

WriteLiteral("                    <div");

WriteLiteral(" class=\"toolbar-divider\"");

WriteLiteral("></div>\r\n");

            
            #line 21 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("\r\n                <div>\r\n                    <div");

WriteLiteral(" id=\"js2-conditional-formatting-controls\"");

WriteLiteral(" class=\"display-flex align-items-center\"");

WriteLiteral("></div>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"toolbar-divider\"");

WriteLiteral("></div>\r\n\r\n");

            
            #line 26 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.Kind_Any)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-id=\"sKind\"");

WriteLiteral(" data-selector=\"btn-success\"");

WriteLiteral(" data-help=\"Query_KindSelector\"");

WriteLiteral(">\r\n");

            
            #line 28 "..\..\Views\Shared\_Query.cshtml"
                         if (Model.Profile.Kind_Grid)
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <button");

WriteAttribute("class", Tuple.Create(" class=\"", 1525), Tuple.Create("\"", 1601)
, Tuple.Create(Tuple.Create("", 1533), Tuple.Create("btn", 1533), true)
, Tuple.Create(Tuple.Create(" ", 1536), Tuple.Create<System.Object, System.Int32>(Model.Kind == "Grid" ? "btn-success" : "btn-default"
, 1537), false)
, Tuple.Create(Tuple.Create(" ", 1593), Tuple.Create("btn-ico", 1594), true)
);

WriteLiteral(" data-value=\"Grid\"");

WriteAttribute("title", Tuple.Create(" title=\"", 1620), Tuple.Create("\"", 1642)
, Tuple.Create(Tuple.Create("", 1628), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Grid
, 1628), false)
);

WriteLiteral(">\r\n                                <i");

WriteLiteral(" class=\"ico-table\"");

WriteLiteral("></i>\r\n                            </button>\r\n");

            
            #line 30 "..\..\Views\Shared\_Query.cshtml"
                        }

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 31 "..\..\Views\Shared\_Query.cshtml"
                         if (Model.Profile.Kind_Chart && !Model.IsSearchDatabase)
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <button");

WriteAttribute("class", Tuple.Create(" class=\"", 1916), Tuple.Create("\"", 1993)
, Tuple.Create(Tuple.Create("", 1924), Tuple.Create("btn", 1924), true)
, Tuple.Create(Tuple.Create(" ", 1927), Tuple.Create<System.Object, System.Int32>(Model.Kind == "Chart" ? "btn-success" : "btn-default"
, 1928), false)
, Tuple.Create(Tuple.Create(" ", 1985), Tuple.Create("btn-ico", 1986), true)
);

WriteLiteral(" data-value=\"Chart\"");

WriteAttribute("title", Tuple.Create(" title=\"", 2013), Tuple.Create("\"", 2036)
, Tuple.Create(Tuple.Create("", 2021), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Chart
, 2021), false)
);

WriteLiteral(">\r\n                                <i");

WriteLiteral(" class=\"ico-area\"");

WriteLiteral("></i>\r\n                            </button>\r\n");

            
            #line 33 "..\..\Views\Shared\_Query.cshtml"
                        }

            
            #line default
            #line hidden
WriteLiteral("                        ");

            
            #line 34 "..\..\Views\Shared\_Query.cshtml"
                         if (Model.Profile.Kind_Grid)
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <button");

WriteAttribute("class", Tuple.Create(" class=\"", 2281), Tuple.Create("\"", 2356)
, Tuple.Create(Tuple.Create("", 2289), Tuple.Create("btn", 2289), true)
, Tuple.Create(Tuple.Create(" ", 2292), Tuple.Create<System.Object, System.Int32>(Model.Kind == "Nest" ? "btn-success" : "btn-default"
, 2293), false)
, Tuple.Create(Tuple.Create(" ", 2348), Tuple.Create("btn-ico", 2349), true)
);

WriteLiteral(" data-value=\"Nest\"");

WriteAttribute("title", Tuple.Create(" title=\"", 2375), Tuple.Create("\"", 2397)
, Tuple.Create(Tuple.Create("", 2383), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Nest
, 2383), false)
);

WriteLiteral(">\r\n                                <i");

WriteLiteral(" class=\"ico-expand-collapse\"");

WriteLiteral("></i>\r\n                            </button>\r\n");

            
            #line 36 "..\..\Views\Shared\_Query.cshtml"
                        }

            
            #line default
            #line hidden
WriteLiteral("                    </div>\r\n");

WriteLiteral("                    <div");

WriteLiteral(" class=\"toolbar-divider\"");

WriteLiteral("></div>\r\n");

            
            #line 39 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                <div");

WriteAttribute("class", Tuple.Create(" class=\"", 2660), Tuple.Create("\"", 2724)
, Tuple.Create(Tuple.Create("", 2668), Tuple.Create("btn-group", 2668), true)
, Tuple.Create(Tuple.Create(" ", 2677), Tuple.Create<System.Object, System.Int32>(Model.Profile.ChangeOptions ? "" : "hidden"
, 2678), false)
);

WriteLiteral(" id=\"btgOptions\"");

WriteAttribute("title", Tuple.Create(" title=\"", 2741), Tuple.Create("\"", 2766)
, Tuple.Create(Tuple.Create("", 2749), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Options
, 2749), false)
);

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-default dropdown-toggle btn-ico\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" id=\"btnOptions\"");

WriteLiteral(" data-help=\"Query_OptionsDropSelect\"");

WriteLiteral(">\r\n                        <i");

WriteLiteral(" class=\"ico-settings\"");

WriteLiteral("></i>\r\n                    </button>\r\n                    <ul");

WriteLiteral(" class=\"dropdown-menu pull-right no-select\"");

WriteLiteral(">\r\n");

            
            #line 48 "..\..\Views\Shared\_Query.cshtml"
                         if (!Model.IsSearchDatabase)
                        {
                            if (Model.Profile.ShowOthers)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" data-id=\"ShowOthers\"");

WriteLiteral(" data-help=\"Query_Option_ShowOthers\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                    <a>\r\n                                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                            <label");

WriteAttribute("title", Tuple.Create(" title=\"", 3628), Tuple.Create("\"", 3673)
, Tuple.Create(Tuple.Create("", 3636), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.ShowTheTotalOfUnfocusedRows
, 3636), false)
);

WriteLiteral(">\r\n                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"ShowOthers\"");

WriteLiteral("/>");

            
            #line 53 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                     Write(Dorlavex.MultiLingual.LanguageResources.Language.ShowOthers);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                    </a>\r\n                                </li>\r\n");

            
            #line 57 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("                            <li");

WriteLiteral(" data-id=\"ShowSum\"");

WriteLiteral(" data-help=\"Query_Option_ShowSum\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                <a>\r\n                                    <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                        <label");

WriteAttribute("title", Tuple.Create(" title=\"", 4260), Tuple.Create("\"", 4303)
, Tuple.Create(Tuple.Create("", 4268), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.ShowTheSumOfUnfocusedRows
, 4268), false)
);

WriteLiteral(">\r\n                                            <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"ShowSum\"");

WriteLiteral("/>");

            
            #line 62 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                  Write(Dorlavex.MultiLingual.LanguageResources.Language.ShowSum);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                        </label>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n");

            
            #line 66 "..\..\Views\Shared\_Query.cshtml"
                            if (Model.Profile.ShowAverage)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" data-id=\"ShowAverage\"");

WriteLiteral(" data-help=\"Query_Option_ShowAverage\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                    <a>\r\n                                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                            <label");

WriteAttribute("title", Tuple.Create(" title=\"", 4948), Tuple.Create("\"", 4992)
, Tuple.Create(Tuple.Create("", 4956), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.ShowTheAverageOfTheColumns
, 4956), false)
);

WriteLiteral(">\r\n                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"ShowAverage\"");

WriteLiteral("/>");

            
            #line 71 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                         Write(Dorlavex.MultiLingual.LanguageResources.Language.ShowAverage);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                    </a>\r\n                                </li>\r\n");

            
            #line 75 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
            
            #line 76 "..\..\Views\Shared\_Query.cshtml"
                            if (Model.Profile.HideTotal)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" data-id=\"HideTotal\"");

WriteLiteral(" data-help=\"Query_Option_HideTotal\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                    <a>\r\n                                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                            <label");

WriteAttribute("title", Tuple.Create(" title=\"", 5688), Tuple.Create("\"", 5715)
, Tuple.Create(Tuple.Create("", 5696), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.HideTotal
, 5696), false)
);

WriteLiteral(">\r\n                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"HideTotal\"");

WriteLiteral("/>");

            
            #line 81 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                              Write(Dorlavex.MultiLingual.LanguageResources.Language.HideTotal);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                    </a>\r\n                                </li>\r\n");

            
            #line 85 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("                            <li");

WriteLiteral(" data-id=\"ShowNetZero\"");

WriteLiteral(" data-help=\"Query_Option_ShowNetZero\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                <a>\r\n                                    <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                        <label");

WriteAttribute("title", Tuple.Create(" title=\"", 6306), Tuple.Create("\"", 6335)
, Tuple.Create(Tuple.Create("", 6314), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.ShowNetZero
, 6314), false)
);

WriteLiteral(">\r\n                                            <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"ShowNetZero\"");

WriteLiteral("/>");

            
            #line 90 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                              Write(Dorlavex.MultiLingual.LanguageResources.Language.ShowNetZero);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                        </label>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n");

WriteLiteral("                            <li");

WriteLiteral(" data-id=\"ShowTotalsAsAverage\"");

WriteLiteral(" data-help=\"Query_Option_ShowTotalsAsAverage\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                <a>\r\n                                    <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                        <label");

WriteAttribute("title", Tuple.Create(" title=\"", 6895), Tuple.Create("\"", 6932)
, Tuple.Create(Tuple.Create("", 6903), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.ShowTotalsAsAverage
, 6903), false)
);

WriteLiteral(">\r\n                                            <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"TotalAsAverage\"");

WriteLiteral("/>");

            
            #line 96 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                          Write(Dorlavex.MultiLingual.LanguageResources.Language.TotalsAsAverage);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                        </label>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n");

            
            #line 100 "..\..\Views\Shared\_Query.cshtml"
                            if (Model.Profile.MonthToDate)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" data-id=\"MonthToDate\"");

WriteLiteral(" data-help=\"Query_Option_MonthToDate\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                    <a>\r\n                                        <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                            <label");

WriteAttribute("title", Tuple.Create(" title=\"", 7590), Tuple.Create("\"", 7619)
, Tuple.Create(Tuple.Create("", 7598), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.MonthToDate
, 7598), false)
);

WriteLiteral(">\r\n                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"MonthToDate\"");

WriteLiteral("/>");

            
            #line 105 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                   Write(Dorlavex.MultiLingual.LanguageResources.Language.MonthToDate);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                    </a>\r\n                                </li>\r\n");

            
            #line 109 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
            
            #line 110 "..\..\Views\Shared\_Query.cshtml"
                             if (Model.Profile.Mode_Matrix_Any)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" data-id=\"MatrixCaption\"");

WriteLiteral(" class=\'dropdown-submenu\'");

WriteLiteral(" data-help=\"Query_Option_MatrixCaptions\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(" data-submenu=\'smMatrixCaption\'");

WriteLiteral(" aria-haspopup=\'true\'");

WriteLiteral(">\r\n                                    <a");

WriteLiteral(" class=\"pseudo-label\"");

WriteLiteral(">\r\n");

WriteLiteral("                                        ");

            
            #line 113 "..\..\Views\Shared\_Query.cshtml"
                                   Write(Dorlavex.MultiLingual.LanguageResources.Language.MatrixCaptions);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                    </a>\r\n                                    <ul");

WriteLiteral(" class=\'dropdown-menu\'");

WriteLiteral(">\r\n                                        <li>\r\n                                            <a>\r\n                                                <div");

WriteLiteral(" class=\"radio\"");

WriteLiteral(">\r\n                                                    <label>\r\n                                                        <input");

WriteLiteral(" type=\'radio\'");

WriteLiteral(" name=\"optionsMatrixCaption\"");

WriteAttribute("value", Tuple.Create(" value=\'", 8814), Tuple.Create("\'", 8886)
, Tuple.Create(Tuple.Create("", 8822), Tuple.Create<System.Object, System.Int32>("CodeAndFirstProperty", 8822), false)
);

WriteLiteral(" checked/>");

            
            #line 119 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                   Write(Dorlavex.MultiLingual.LanguageResources.Language.Code_Amp_FirstProperty);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                                    </label>\r\n                                                </div>\r\n                                            </a>\r\n                                        </li>\r\n                                        <li>\r\n                                            <a>\r\n                                                <div");

WriteLiteral(" class=\"radio\"");

WriteLiteral(">\r\n                                                    <label>\r\n                                                        <input");

WriteLiteral(" type=\'radio\'");

WriteLiteral(" name=\"optionsMatrixCaption\"");

WriteAttribute("value", Tuple.Create(" value=\'", 9474), Tuple.Create("\'", 9527)
, Tuple.Create(Tuple.Create("", 9482), Tuple.Create<System.Object, System.Int32>("Code", 9482), false)
);

WriteLiteral("/>");

            
            #line 125 "..\..\Views\Shared\_Query.cshtml"
                                                                                    Write(Dorlavex.MultiLingual.LanguageResources.Language.Code);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                                    </label>\r\n                                                </div>\r\n                                            </a>\r\n                                        </li>\r\n                                        <li>\r\n                                            <a>\r\n                                                <div");

WriteLiteral(" class=\"radio\"");

WriteLiteral(">\r\n                                                    <label>\r\n                                                        <input");

WriteLiteral(" type=\'radio\'");

WriteLiteral(" name=\"optionsMatrixCaption\"");

WriteAttribute("value", Tuple.Create(" value=\'", 10089), Tuple.Create("\'", 10152)
, Tuple.Create(Tuple.Create("", 10097), Tuple.Create<System.Object, System.Int32>("FirstProperty", 10097), false)
);

WriteLiteral("/>");

            
            #line 131 "..\..\Views\Shared\_Query.cshtml"
                                                                                          Write(Dorlavex.MultiLingual.LanguageResources.Language.FirstProperty);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                                    </label>\r\n                                                </div>\r\n                                            </a>\r\n                                        </li>\r\n                                    </ul>\r\n                                </li>\r\n");

            
            #line 137 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("                            <li");

WriteLiteral(" data-id=\"Divider\"");

WriteLiteral(" class=\"divider\"");

WriteLiteral("></li>\r\n");

            
            #line 138 "..\..\Views\Shared\_Query.cshtml"
                        }

            
            #line default
            #line hidden
WriteLiteral("                        <li");

WriteLiteral(" data-help=\"Query_Option_HideStatus\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                            <a>\r\n                                <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                    <label>\r\n                                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"HideStatus\"");

WriteLiteral("/>");

            
            #line 143 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                             Write(Dorlavex.MultiLingual.LanguageResources.Language.HideStatus);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                    </label>\r\n                                </div>\r\n                            </a>\r\n                        </li>\r\n");

            
            #line 147 "..\..\Views\Shared\_Query.cshtml"
                         if (Model.Profile.ChangeDimension && Model.QuerySource != "Dashboard")
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <li");

WriteLiteral(" data-help=\"Query_Option_HideDimensions\"");

WriteLiteral(" data-help-position=\"left\"");

WriteLiteral(">\r\n                                <a>\r\n                                    <div");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(">\r\n                                        <label>\r\n                                            <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" value=\"HideDimensions\"");

WriteLiteral("/>");

            
            #line 151 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                      Write(Dorlavex.MultiLingual.LanguageResources.Language.HideDimensions);

            
            #line default
            #line hidden
WriteLiteral("\r\n                                        </label>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n");

            
            #line 155 "..\..\Views\Shared\_Query.cshtml"
                        }

            
            #line default
            #line hidden
WriteLiteral("                    </ul>\r\n                </div>\r\n");

            
            #line 158 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.LockSelection)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group break\"");

WriteLiteral(">\r\n                        <button");

WriteAttribute("class", Tuple.Create(" class=\"", 11984), Tuple.Create("\"", 12063)
, Tuple.Create(Tuple.Create("", 11992), Tuple.Create("btn", 11992), true)
, Tuple.Create(Tuple.Create(" ", 11995), Tuple.Create("btn-default", 11996), true)
, Tuple.Create(Tuple.Create(" ", 12007), Tuple.Create("btn-ico", 12008), true)
, Tuple.Create(Tuple.Create(" ", 12015), Tuple.Create<System.Object, System.Int32>(Model.IsSelectionLocked ? "btn-warning" : ""
, 12016), false)
);

WriteLiteral(" id=\"btnLock\"");

WriteLiteral(" data-help=\"Query_LockButton\"");

WriteLiteral(" ");

            
            #line 160 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                             Write(!Model.Dimensions.Any(d => d.HasSelection) || Model.IsSelectionLocked ? "disabled='disabled'" : "");

            
            #line default
            #line hidden
WriteLiteral(" title=\"");

            
            #line 160 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                                                                                                                       Write(Dorlavex.MultiLingual.LanguageResources.Language.LockSelection);

            
            #line default
            #line hidden
WriteLiteral("\">\r\n                            <i");

WriteLiteral(" class=\"ico-lock \"");

WriteLiteral("></i>\r\n                        </button>\r\n                    </div>\r\n");

            
            #line 163 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 164 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.HasIntegrations)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group break\"");

WriteAttribute("title", Tuple.Create(" title=\"", 12492), Tuple.Create("\"", 12523)
, Tuple.Create(Tuple.Create("", 12500), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.CustomActions
, 12500), false)
);

WriteLiteral(" id=\"btgCustomActions\"");

WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" id=\"btnCustomActions\"");

WriteLiteral(">\r\n                            <i");

WriteLiteral(" class=\"ico-point-up\"");

WriteLiteral("></i>\r\n                        </button>\r\n                        <ul");

WriteLiteral(" class=\"dropdown-menu pull-right\"");

WriteLiteral(">\r\n");

            
            #line 171 "..\..\Views\Shared\_Query.cshtml"
                             foreach (var key in Model.IntegrationGroups.Keys.Where(k => k != "")) {

            
            #line default
            #line hidden
WriteLiteral("                                <li");

WriteLiteral(" class=\"dropdown-submenu pull-left\"");

WriteLiteral(">\r\n                                    <a");

WriteLiteral(" tabindex=\"-1\"");

WriteLiteral(">");

            
            #line 173 "..\..\Views\Shared\_Query.cshtml"
                                                  Write(key);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                                    <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral(">\r\n");

            
            #line 175 "..\..\Views\Shared\_Query.cshtml"
                                         foreach (var action in Model.IntegrationGroups[key]) {

            
            #line default
            #line hidden
WriteLiteral("                                            <li>\r\n                                                <a");

WriteLiteral(" data-custom-export=\"");

            
            #line 177 "..\..\Views\Shared\_Query.cshtml"
                                                                                      Write(action.ID);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-group=\"");

            
            #line 177 "..\..\Views\Shared\_Query.cshtml"
                                                                                                          Write(key);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">");

            
            #line 177 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                      Write(action.Name);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                                            </li>\r\n");

            
            #line 178 "..\..\Views\Shared\_Query.cshtml"
                                        }

            
            #line default
            #line hidden
WriteLiteral("                                    </ul>\r\n                                </li>\r\n");

            
            #line 181 "..\..\Views\Shared\_Query.cshtml"
                            }

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 183 "..\..\Views\Shared\_Query.cshtml"
                             if (Model.IntegrationGroups.ContainsKey("")) {
                              foreach (var action in Model.IntegrationGroups[""])
                              {

            
            #line default
            #line hidden
WriteLiteral("                                    <li>\r\n                                        <a");

WriteLiteral(" data-custom-export=\"");

            
            #line 186 "..\..\Views\Shared\_Query.cshtml"
                                                                                  Write(action.ID);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">");

            
            #line 186 "..\..\Views\Shared\_Query.cshtml"
                                                                              Write(action.Name);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                                    </li>\r\n");

            
            #line 187 "..\..\Views\Shared\_Query.cshtml"
                              }
                            }

            
            #line default
            #line hidden
WriteLiteral("                        </ul>\r\n                    </div>\r\n");

            
            #line 190 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 192 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.Export_Any)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" id=\"exportContainer\"");

WriteLiteral("></div>\r\n");

            
            #line 194 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("\r\n                <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(">\r\n                    <button");

WriteLiteral(" class=\"btn btn-default btn-ico\"");

WriteLiteral(" id=\"btnInfo\"");

WriteLiteral(" data-help=\"Query_InformationButton\"");

WriteAttribute("title", Tuple.Create(" title=\"", 14558), Tuple.Create("\"", 14587)
, Tuple.Create(Tuple.Create("", 14566), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Information
, 14566), false)
);

WriteLiteral(">\r\n                        <i");

WriteLiteral(" class=\"ico-info \"");

WriteLiteral("></i>\r\n                    </button>\r\n                </div>\r\n");

            
            #line 198 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.Search)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <input");

WriteLiteral(" class=\"form-control extra-left-margin\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-id=\"txtAdvanced\"");

WriteAttribute("placeholder", Tuple.Create(" placeholder=\"", 14859), Tuple.Create("\"", 14889)
, Tuple.Create(Tuple.Create("", 14873), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Search
, 14873), false)
);

WriteLiteral(" data-help=\"Query_SearchTextbox\"");

WriteLiteral(" ");

            
            #line 200 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                             Write(Html.DisableIf(Model.IsCompanyMode));

            
            #line default
            #line hidden
WriteLiteral("/>\r\n");

WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-id=\"btgAdvanced\"");

WriteAttribute("title", Tuple.Create(" title=\"", 15027), Tuple.Create("\"", 15051)
, Tuple.Create(Tuple.Create("", 15035), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Search
, 15035), false)
);

WriteLiteral(" data-help=\"Query_SearchButton\"");

WriteLiteral(" ");

            
            #line 201 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                 Write(Html.DisableIf(Model.IsCompanyMode));

            
            #line default
            #line hidden
WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default btn-ico dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" data-id=\"btnAdvanced\"");

WriteLiteral(">\r\n                            <i");

WriteLiteral(" class=\"ico-search \"");

WriteLiteral("></i>\r\n                        </button>\r\n                        <ul");

WriteLiteral(" class=\"dropdown-menu pull-right\"");

WriteLiteral("></ul>\r\n                    </div>\r\n");

            
            #line 207 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("            </div>\r\n        </div>\r\n");

            
            #line 209 "..\..\Views\Shared\_Query.cshtml"
         if (Model.Profile.Mode_Any || Model.Profile.ChangeProperties || Model.Profile.ChangeMeasures || Model.Profile.ChangeStream || Model.Profile.ChangeFilter)
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteLiteral(" class=\"toolbar ribbon query-label-buttons\"");

WriteLiteral(">\r\n");

            
            #line 211 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.Mode_Any && !Model.IsSearchDatabase)
                {

            
            #line default
            #line hidden
            
            #line 213 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuMode", Dorlavex.MultiLingual.LanguageResources.Language.Mode, "", "Query_ModeDropSelect", Model.ModeMenuInitialValue, false, false, true));

            
            #line default
            #line hidden
            
            #line 213 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                                                 
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 215 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.ChangeProperties)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" class=\"btn-group js-menu\"");

WriteLiteral(" id=\"btgTransactionProperties\"");

WriteAttribute("title", Tuple.Create(" title=\"", 16164), Tuple.Create("\"", 16192)
, Tuple.Create(Tuple.Create("", 16172), Tuple.Create<System.Object, System.Int32>(Dorlavex.MultiLingual.LanguageResources.Language.Properties
, 16172), false)
);

WriteLiteral(" ");

            
            #line 217 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                  Write(Html.HideIf(!Model.IsTransactionMode));

            
            #line default
            #line hidden
WriteLiteral(">\r\n                        <button");

WriteLiteral(" class=\"btn btn-default dropdown-toggle two-lines\"");

WriteLiteral(" data-help=\"Query_PropertiesDropSelect\"");

WriteLiteral(" data-help-position=\"right\"");

WriteLiteral(" right-top>\r\n                            <div");

WriteLiteral(" data-id=\"title\"");

WriteLiteral(">");

            
            #line 219 "..\..\Views\Shared\_Query.cshtml"
                                               Write(Dorlavex.MultiLingual.LanguageResources.Language.Properties);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                            <div");

WriteLiteral(" data-id=\"value\"");

WriteLiteral(">");

            
            #line 220 "..\..\Views\Shared\_Query.cshtml"
                                                                Write(Model.PropertiesDisplay);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                        </button>\r\n                    </div>\r\n");

            
            #line 223 "..\..\Views\Shared\_Query.cshtml"
                    
            
            #line default
            #line hidden
            
            #line 223 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuProperties", Dorlavex.MultiLingual.LanguageResources.Language.Properties, "", "Query_PropertiesDropSelect", Model.PropertiesDisplay, Model.IsCompanyMode, Model.IsTransactionMode, true));

            
            #line default
            #line hidden
            
            #line 223 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                 
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 225 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.ChangeMeasures && !Model.IsSearchDatabase)
                {
                    
            
            #line default
            #line hidden
            
            #line 227 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuMeasures", Dorlavex.MultiLingual.LanguageResources.Language.Measures, "", "Query_MeasuresDropSelect", Model.MeasuresDisplay, Model.IsCustomMode, false, true));

            
            #line default
            #line hidden
            
            #line 227 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                      
                    
            
            #line default
            #line hidden
            
            #line 228 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuFinanceMeasures", Dorlavex.MultiLingual.LanguageResources.Language.Measures, "", "Query_MeasuresDropSelect", Model.MeasuresDisplay, Model.IsCustomMode, true, true));

            
            #line default
            #line hidden
            
            #line 228 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                     
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 230 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.ChangeStream && !Model.IsSearchDatabase && !Model.CanViewSingleStream)
                {
                    
            
            #line default
            #line hidden
            
            #line 232 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuStream", Dorlavex.MultiLingual.LanguageResources.Language.Stream, "", "Query_StreamsDropSelect", Model.SelectedStream, Model.IsCustomMode, false, true));

            
            #line default
            #line hidden
            
            #line 232 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                   
            
            #line 233 "..\..\Views\Shared\_Query.cshtml"
                     if (Model.Licences.Modules.FinancialStatements)
                    {

            
            #line default
            #line hidden
WriteLiteral("                        <div");

WriteLiteral(" id=\"js2-menubar-budgets-dropdown\"");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral("></div>\r\n");

            
            #line 235 "..\..\Views\Shared\_Query.cshtml"
                    }

            
            #line default
            #line hidden
            
            #line 236 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuVarianceStream", Dorlavex.MultiLingual.LanguageResources.Language.VarianceStream, "", "Query_VarianceStreamsDropSelect", Model.SelectedVarianceStream, false, Model.SelectedMode == null || (Model.SelectedMode.Key != "Stream" && Model.SelectedMode.Key != "CompanyStream"), true));

            
            #line default
            #line hidden
            
            #line 236 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                                                                                                                                                          
                    
            
            #line default
            #line hidden
            
            #line 237 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuVarianceStreamMultiSelect", Dorlavex.MultiLingual.LanguageResources.Language.VarianceStream, "", "Query_VarianceStreamsDropSelect", Model.SelectedVarianceStream, false, Model.SelectedMode == null || (Model.SelectedMode.Key != "Stream" && Model.SelectedMode.Key != "CompanyStream"), true));

            
            #line default
            #line hidden
            
            #line 237 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                                                                                                                                                                   
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 239 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.Profile.ChangeFilter && !Model.IsSearchDatabase)
                {
                    
            
            #line default
            #line hidden
            
            #line 241 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuFilter", Dorlavex.MultiLingual.LanguageResources.Language.ActivityFilter, "", "Query_FiltersDropSelect", Model.SelectedFilterDisplay, false, Model.IsFinanceMode, true));

            
            #line default
            #line hidden
            
            #line 241 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                 
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 243 "..\..\Views\Shared\_Query.cshtml"
                 if (!Model.IsSearchDatabase && Model.Profile.Format_Any)
                {
                    
            
            #line default
            #line hidden
            
            #line 245 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuFormat", Dorlavex.MultiLingual.LanguageResources.Language.Format, "", "Query_FormatsDropSelect", Model.FormatDisplay, Model.IsCustomMode, Model.IsFinanceMode, true));

            
            #line default
            #line hidden
            
            #line 245 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 247 "..\..\Views\Shared\_Query.cshtml"
                 if (!Model.IsSearchDatabase && !Model.IsSinglePeriodDatabase)
                {
                    
            
            #line default
            #line hidden
            
            #line 249 "..\..\Views\Shared\_Query.cshtml"
               Write(Template.DorlavexUiMenu(Html, "menuPeriod", Dorlavex.MultiLingual.LanguageResources.Language.Period, "", "Query_PeriodsDropSelect", Model.SelectedPeriod, false, false, true));

            
            #line default
            #line hidden
            
            #line 249 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                
                }

            
            #line default
            #line hidden
WriteLiteral("                ");

            
            #line 251 "..\..\Views\Shared\_Query.cshtml"
                 if (Model.IsFinanceMode || Model.SelectedMode != null)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <div");

WriteLiteral(" id=\"js2-menubar-financial-dropdown\"");

WriteLiteral("></div>\r\n");

            
            #line 253 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("            </div>\r\n");

            
            #line 255 "..\..\Views\Shared\_Query.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("    </div>\r\n<div");

WriteLiteral(" class=\"selections-toolbar\"");

WriteLiteral(">\r\n");

            
            #line 257 "..\..\Views\Shared\_Query.cshtml"
     if (Model.Profile.FocusAndReset)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" id=\"btnGroupFocus\"");

WriteLiteral(">\r\n            <button");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(" id=\"btnFocus\"");

WriteLiteral(" data-help=\"Query_FocusButton\"");

WriteLiteral(" ");

            
            #line 259 "..\..\Views\Shared\_Query.cshtml"
                                                                                                   Write(Html.DisableIf(Model.IsCompanyMode || Model.IsTransactionMode));

            
            #line default
            #line hidden
WriteLiteral(">");

            
            #line 259 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                          Write(Dorlavex.MultiLingual.LanguageResources.Language.Focus);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        </div>\r\n");

WriteLiteral("        <div");

WriteLiteral(" class=\"btn-group break\"");

WriteLiteral(" id=\"btnGroupReset\"");

WriteLiteral(">\r\n            <button");

WriteLiteral(" class=\"btn btn-danger\"");

WriteLiteral(" id=\"btnReset\"");

WriteLiteral(" data-help=\"Query_ResetButton\"");

WriteLiteral(">");

            
            #line 261 "..\..\Views\Shared\_Query.cshtml"
                                                                                           Write(Dorlavex.MultiLingual.LanguageResources.Language.Reset);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        </div>\r\n");

            
            #line 263 "..\..\Views\Shared\_Query.cshtml"
    }

            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 264 "..\..\Views\Shared\_Query.cshtml"
     if (Model.Profile.Mode_Matrix_Any && !Model.IsSearchDatabase)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"btn-group break\"");

WriteLiteral(">\r\n            <button");

WriteAttribute("class", Tuple.Create(" class=\"", 20650), Tuple.Create("\"", 20705)
, Tuple.Create(Tuple.Create("", 20658), Tuple.Create("btn", 20658), true)
, Tuple.Create(Tuple.Create(" ", 20661), Tuple.Create<System.Object, System.Int32>(Model.IsMatrixMode ? " btn-warning" : ""
, 20662), false)
);

WriteLiteral(" id=\"btnMatrix\"");

WriteLiteral(" data-help=\"Query_MatrixButton\"");

WriteLiteral(" ");

            
            #line 266 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                     Write(Html.DisableIf(Model.IsCustomMode || Model.IsCompanyMode || Model.IsTransactionMode));

            
            #line default
            #line hidden
WriteLiteral(">");

            
            #line 266 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                                                                                    Write(Dorlavex.MultiLingual.LanguageResources.Language.Matrix);

            
            #line default
            #line hidden
WriteLiteral("</button>\r\n        </div>\r\n");

            
            #line 268 "..\..\Views\Shared\_Query.cshtml"
    }

            
            #line default
            #line hidden
WriteLiteral("    ");

            
            #line 269 "..\..\Views\Shared\_Query.cshtml"
     if (Model.Profile.Mode_Market_Any && !Model.IsSearchDatabase)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" class=\"btn-group break\"");

WriteLiteral(" ");

            
            #line 271 "..\..\Views\Shared\_Query.cshtml"
                       Write(Html.HideIf(!Model.IsMarketMode));

            
            #line default
            #line hidden
WriteLiteral(" title=\"");

            
            #line 271 "..\..\Views\Shared\_Query.cshtml"
                                                                        Write(Dorlavex.MultiLingual.LanguageResources.Language.Market);

            
            #line default
            #line hidden
WriteLiteral("\" data-id=\"btgMarket\">\r\n            <button");

WriteLiteral(" class=\"btn dropdown-toggle btn-warning\"");

WriteLiteral(" data-toggle=\"dropdown\"");

WriteLiteral(" data-id=\"btnMarket\"");

WriteLiteral(" data-help=\"Query_MarketButton\"");

WriteLiteral(" data-help-position=\"right right-top\"");

WriteLiteral(">\r\n");

WriteLiteral("                ");

            
            #line 273 "..\..\Views\Shared\_Query.cshtml"
           Write(Dorlavex.MultiLingual.LanguageResources.Language.Market);

            
            #line default
            #line hidden
WriteLiteral(" <span");

WriteLiteral(" class=\"caret\"");

WriteLiteral("></span>\r\n            </button>\r\n            <ul");

WriteLiteral(" class=\"dropdown-menu\"");

WriteLiteral(">\r\n");

            
            #line 276 "..\..\Views\Shared\_Query.cshtml"
                 foreach (var d in Model.Dimensions)
                {

            
            #line default
            #line hidden
WriteLiteral("                    <li");

WriteLiteral(" data-value=\"");

            
            #line 278 "..\..\Views\Shared\_Query.cshtml"
                                         Write(d.Name);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                        <a>");

            
            #line 279 "..\..\Views\Shared\_Query.cshtml"
                         Write(d.Name);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                    </li>\r\n");

            
            #line 281 "..\..\Views\Shared\_Query.cshtml"
                }

            
            #line default
            #line hidden
WriteLiteral("            </ul>\r\n        </div>\r\n");

            
            #line 284 "..\..\Views\Shared\_Query.cshtml"
    }

            
            #line default
            #line hidden
WriteLiteral("\r\n    <div");

WriteLiteral(" id=\"fsExpand\"");

WriteLiteral("></div>\r\n    <div");

WriteLiteral(" id=\"queryNestConfig\"");

WriteLiteral("></div>\r\n    <div");

WriteLiteral(" class=\"query-status\"");

WriteLiteral(">\r\n        <span ");

            
            #line 287 "..\..\Views\Shared\_Query.cshtml"
          Write(Html.HideIf(!Model.Dimensions.Any(d => d.HasSelection)));

            
            #line default
            #line hidden
WriteLiteral("></span>\r\n    </div>\r\n</div>\r\n</div>\r\n<div");

WriteLiteral(" class=\"query-lower-part\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" id=\"dimensions\"");

WriteLiteral(" class=\"dimensions\"");

WriteLiteral(" data-help=\"Query_Dimensions\"");

WriteLiteral(" data-help-position=\"right\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"btn-group\"");

WriteLiteral(" data-dimension=\"\"");

WriteLiteral(" data-company=\"true\"");

WriteLiteral(">\r\n            <button");

WriteAttribute("class", Tuple.Create(" class=\"", 22087), Tuple.Create("\"", 22182)
, Tuple.Create(Tuple.Create("", 22095), Tuple.Create("btn", 22095), true)
, Tuple.Create(Tuple.Create(" ", 22098), Tuple.Create("btn-default", 22099), true)
, Tuple.Create(Tuple.Create(" ", 22110), Tuple.Create<System.Object, System.Int32>(Model.IsCompanyMode || Model.IsTransactionMode ? " btn-primary" : ""
, 22111), false)
);

WriteLiteral(" ");

            
            #line 289 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                                                            Write(Html.DisableIf(Model.IsSearchDatabase));

            
            #line default
            #line hidden
WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"spanDatabaseName\"");

WriteLiteral(">");

            
            #line 290 "..\..\Views\Shared\_Query.cshtml"
                                                   Write(Model.DatabaseDisplayName);

            
            #line default
            #line hidden
WriteLiteral("</span><span>");

            
            #line 290 "..\..\Views\Shared\_Query.cshtml"
                                                                                    Write(Dorlavex.MultiLingual.LanguageResources.Language.Summary);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n            </button>\r\n        </div>\r\n");

            
            #line 292 "..\..\Views\Shared\_Query.cshtml"
         foreach (var d in Model.Dimensions)
        {

            
            #line default
            #line hidden
WriteLiteral("            <div");

WriteAttribute("class", Tuple.Create(" class=\"", 22455), Tuple.Create("\"", 22591)
, Tuple.Create(Tuple.Create("", 22463), Tuple.Create("btn-group", 22463), true)
, Tuple.Create(Tuple.Create(" ", 22472), Tuple.Create<System.Object, System.Int32>(d.ParentID == -1 ? " pillar" : ""
, 22473), false)
, Tuple.Create(Tuple.Create(" ", 22519), Tuple.Create<System.Object, System.Int32>(Model.Profile.FocusAndReset && d.HasSelection ? "split" : ""
, 22520), false)
);

WriteLiteral(" data-dimension=\"");

            
            #line 293 "..\..\Views\Shared\_Query.cshtml"
                                                                                                                                       Write(d.Name);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                <button");

WriteAttribute("class", Tuple.Create(" class=\"", 22651), Tuple.Create("\"", 22733)
, Tuple.Create(Tuple.Create("", 22659), Tuple.Create("btn", 22659), true)
, Tuple.Create(Tuple.Create(" ", 22662), Tuple.Create("btn-default", 22663), true)
, Tuple.Create(Tuple.Create(" ", 22674), Tuple.Create("dimension-left", 22675), true)
, Tuple.Create(Tuple.Create(" ", 22689), Tuple.Create<System.Object, System.Int32>(d.IsActive ? " btn-primary" : ""
, 22690), false)
);

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"dimension-text\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"fluff-before\"");

WriteLiteral(">\r\n                            <i></i>\r\n                        </div>\r\n                        <div");

WriteLiteral(" class=\"dimension-title\"");

WriteLiteral(">");

            
            #line 298 "..\..\Views\Shared\_Query.cshtml"
                                                 Write(d.Name);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                        <div");

WriteLiteral(" class=\"fluff-after\"");

WriteLiteral(">");

            
            #line 299 "..\..\Views\Shared\_Query.cshtml"
                                               Write(d.FluffAfter);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                    </div>\r\n                </button><button");

WriteAttribute("class", Tuple.Create(" class=\"", 23122), Tuple.Create("\"", 23205)
, Tuple.Create(Tuple.Create("", 23130), Tuple.Create("btn", 23130), true)
, Tuple.Create(Tuple.Create(" ", 23133), Tuple.Create("btn-default", 23134), true)
, Tuple.Create(Tuple.Create(" ", 23145), Tuple.Create("dimension-right", 23146), true)
, Tuple.Create(Tuple.Create(" ", 23161), Tuple.Create<System.Object, System.Int32>(d.IsActive ? " btn-primary" : ""
, 23162), false)
);

WriteLiteral(">X</button>\r\n            </div>\r\n");

            
            #line 302 "..\..\Views\Shared\_Query.cshtml"
        }

            
            #line default
            #line hidden
WriteLiteral("    </div>\r\n    <div");

WriteLiteral(" class=\"query-view-container\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" id=\"cf-container\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"js2-conditional-formatting-rules\"");

WriteLiteral(" class=\"display-flex\"");

WriteLiteral("></div>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"chart-wrapper\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"chart-types\"");

WriteLiteral("></div>\r\n            <form");

WriteLiteral(" id=\"chart-options\"");

WriteLiteral("></form>\r\n        </div>\r\n        <div");

WriteLiteral(" id=\"query-view\"");

WriteLiteral(" class=\"query-view\"");

WriteLiteral("></div>\r\n    </div>\r\n");

            
            #line 308 "..\..\Views\Shared\_Query.cshtml"
     if (Model.Genie != null)
    {

            
            #line default
            #line hidden
WriteLiteral("        <div");

WriteLiteral(" id=\"geniePortalContainer\"");

WriteLiteral("></div>\r\n");

            
            #line 310 "..\..\Views\Shared\_Query.cshtml"
    }

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

            
            #line 311 "..\..\Views\Shared\_Query.cshtml"
 if (Model.Profile.Export_Any)
{

            
            #line default
            #line hidden
WriteLiteral("    <form");

WriteLiteral(" class=\"hide\"");

WriteLiteral(" target=\"_blank\"");

WriteLiteral(" id=\"frmExport\"");

WriteAttribute("action", Tuple.Create(" action=\"", 23829), Tuple.Create("\"", 23868)
, Tuple.Create(Tuple.Create("", 23838), Tuple.Create<System.Object, System.Int32>(Url.Action("Export", "Query")
, 23838), false)
);

WriteLiteral(" method=\"post\"");

WriteLiteral(">\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" name=\"type\"");

WriteLiteral("/>\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" name=\"databaseID\"");

WriteLiteral("/>\r\n        <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" name=\"json\"");

WriteLiteral("/>\r\n    </form>\r\n");

            
            #line 318 "..\..\Views\Shared\_Query.cshtml"
}

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n<script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 24055), Tuple.Create("\"", 24094)
, Tuple.Create(Tuple.Create("", 24063), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
, 24063), false)
);

WriteLiteral("id=\"chartTypeButton\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

WriteLiteral(">\r\n    <button class=\"btn btn-default chart-type\" title=\"{{title}}\" data-type=\"{{k" +
"ey}}\" data-help=\"{{help-entry}}\" data-help-position=\"right\">\r\n        <i class" +
"=\"{{icon}} ico24\"></i>\r\n    </button>\r\n</script>\r\n<script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 24366), Tuple.Create("\"", 24405)
, Tuple.Create(Tuple.Create("", 24374), Tuple.Create<System.Object, System.Int32>(System.Web.HttpContext.Current.GetNonce()
, 24374), false)
);

WriteLiteral("id=\"chartTypeGroups\"");

WriteLiteral(" type=\"text/x-handlebars-template\"");

WriteLiteral(">\r\n    {{#each groups}}\r\n    <button class=\"btn btn-default chart-type-group\" " +
"title=\"{{name}}\" data-group=\"{{name}}\" id=\"{{name}}\">\r\n        <i class=\"{{ic" +
"on}} ico24\"></i>\r\n    </button>\r\n    <div class=\"chart-type-group-panel\" data" +
"-group=\"{{name}}\">\r\n        {{#each charts}}\r\n        <div class=\"chart-type" +
" clearfix\" data-chart-type=\"{{key}}\"\r\n             {{conditionalAttribute" +
" \"data-help\" helpEntry}}\r\n             data-help-position=\"right\">\r\n         " +
"   <div class=\"chart-button-container\">\r\n                <button class=\"btn b" +
"tn-default\" title=\"{{title}}\">\r\n                    <i class=\"{{icon}} ico24\"></" +
"i>\r\n                </button>\r\n            </div>\r\n            <div class" +
"=\"chart-information\">\r\n                <label>{{title}}</label>\r\n             " +
"   <ul class=\"availability-messages\"></ul>\r\n            </div>\r\n        </d" +
"iv>\r\n        {{/each}}\r\n    </div>\r\n    {{/each}}\r\n</script>\r\n");

        }
    }
}
#pragma warning restore 1591
