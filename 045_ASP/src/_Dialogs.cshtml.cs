/*
 * Supplies a dashboard's dialog scripts and dialog markup. The scripts go into a section named
 * Header, which runs only when the layout renders that section. In that section an inline script
 * sets QUERY_MODE from Model.IsEditable, and a fixed run of view and model bundles follows, with
 * the designer dialogs bundle added only for an editable dashboard. Outside the section, in the
 * body where the view is rendered, it writes the results of UI.AddTokenDialog, given the master's
 * organisation name, and UI.AssignUsersDialog.
 */
namespace ASP {
    #line 2 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    
    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.Optimization;
    using Dorlavex.Models.Master.UserPartials;
    using Dorlavex.Models.Master;
    using Dorlavex.Models;
    using Dorlavex.Extensions;
    
    #line 9 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    using Shared.Extensions;
    
    #line default
    #line hidden
    using Shared.Web.Infrastructure;
    
    #line 7 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    using Shared.Web.Extensions;
    
    #line default
    #line hidden
    
    #line 3 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    
    #line 4 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    using static Shared.Extensions.OptionalExtensions;
    
    #line default
    #line hidden
    
    #line 5 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    
    #line default
    #line hidden
    
    #line 8 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    
    #line default
    #line hidden
    using System.Security.Cryptography;
    
    #line 6 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    
    #line default
    #line hidden
    
    #line 1 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    using Dorlavex.ViewModels;
    
    #line default
    #line hidden
    
    /// <summary>
    /// View class typed to the same DashboardViewModel as the dashboard page; IsEditable is the
    /// only model member it reads.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Page_Views_Dashboard__Dialogs_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.ViewModels.DashboardViewModel> {
        
        #line hidden
        public _Page_Views_Dashboard__Dialogs_cshtml() {
        }
        
        /// <summary>
        /// Same cast as the other views: null stays null, and any other application type throws
        /// InvalidCastException.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Writes the body parts directly but only registers the Header block. The body output
        /// therefore appears where this view is rendered, while the Header output appears wherever
        /// the layout renders that section.
        /// </summary>
        public override void Execute() {
WriteLiteral("\r\n");

// DefineSection stores the lambda without running it. Its writes, including both IsEditable
// checks, happen when the layout renders Header. Defining a section with the same name twice for
// one page raises an error.
DefineSection("Header", () => {

// QUERY_MODE is set first in the section, before any bundle, so every bundle written after it runs
// with the variable already defined.
WriteLiteral("\r\n    <script>\r\n        var QUERY_MODE = \"");

            
            #line 12 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
                     // Only a dashboard the user may edit yields designer; every other one yields
                     // viewer.
                     Write(Model.IsEditable ? "designer" : "viewer");

            
            #line default
            #line hidden
WriteLiteral("\";\r\n    </script>\r\n");

WriteLiteral("    \r\n    ");

            
            #line 15 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
// The bundle order within the section is fixed. The shared query view and the dialog views come
// first, then the optional designer bundle, then the model bundles, then the remaining shared and
// dashboard views, ending with views-shared-usergroupspermission.
Write(Html.RenderScriptBundle("views-shared-query"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n    ");

            
            #line 17 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-dashboard-dialogs"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

            
            #line 18 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
     // The designer dialogs bundle follows views-dashboard-dialogs and is left out entirely for
     // a dashboard the user may not edit.
     if (Model.IsEditable)
    {

            
            #line default
            #line hidden
WriteLiteral("        ");

            
            #line 20 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    Write(Html.RenderScriptBundle("views-dashboard-dialogs-designer"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

            
            #line 21 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
    }

            
            #line default
            #line hidden
WriteLiteral("    \r\n    ");

            
            #line 23 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
// The report, sharing, query builder, publication and transform report model bundles follow the
// dialog bundles, so they load after the designer bundle whenever that one is written.
Write(Html.RenderScriptBundle("models-report"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 24 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("models-basereport"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 25 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("models-reportSharing"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 27 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("models-querybuilder"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 28 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("models-publication"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 29 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("models-transformreport"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 31 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-share"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 33 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-report-delete"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 35 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-dimensions"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 37 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-datas"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 39 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-formulas"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 41 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-filters"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 43 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-designer"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 45 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-dashboard-games"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 47 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-dashboard-highlighting"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 48 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-dashboard-parameters"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 49 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-dashboard-meta"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 51 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
// models-org is the only model bundle placed among the later view bundles, just ahead of
// views-shared-usergroupspermission, the last bundle in the section.
Write(Html.RenderScriptBundle("models-org"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

WriteLiteral("\r\n    ");

WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 54 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
Write(Html.RenderScriptBundle("views-shared-usergroupspermission"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    ");

        
        #line default
        #line hidden
}

);

WriteLiteral("\r\n");

// The AddTokenDialog call below gets a one-element array holding the OrganisationName from a fresh
// master instance lookup, because this view keeps no master local of its own.
WriteLiteral("\r\n");

            
            #line 59 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
// This sits outside the Header section, so the dialog lands in the body where this view is
// rendered. The token dialog offers the organisation the master belongs to.
Write(UI.AddTokenDialog(new[] { DorlavexMaster.Instance().OrganisationName }));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("\r\n");

WriteLiteral("\r\n");

            
            #line 62 "C:\repos\dashboard\Views\Dashboard\_Dialogs.cshtml"
// AssignUsersDialog is called with no arguments and written after the token dialog, still in the
// body and outside the Header section.
Write(UI.AssignUsersDialog());

            
            #line default
            #line hidden
WriteLiteral("\r\n");
        }
    }
}
#pragma warning restore 1591
