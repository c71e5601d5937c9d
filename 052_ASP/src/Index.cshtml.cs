#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using Dorlavex;
    using Dorlavex.Areas.Administration.ViewModels;
    using Dorlavex.Extensions;
    using Dorlavex.Models;
    using Dorlavex.Models.Master;
    using Dorlavex.MultiLingual.LanguageResources;
    using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.Security;
    using Profile = Dorlavex.Models.Master.Profile;
    using Shared.Extensions;
    using Shared.Web.Extensions;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/User/Index.cshtml")]
    public partial class _Page_Areas_Administration_Views_User_Index_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Areas.Administration.ViewModels.UserAdministrationViewModel>
    {
        public _Page_Areas_Administration_Views_User_Index_cshtml()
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

#line 10 "..\..\Areas\Administration\Views\User\Index.cshtml"

  
    ViewBag.Title = LanguageResources.Language.User;
    var master = DorlavexMaster.Instance();

    bool isCurrentUser = master.IsUserCurrentUser(Model.User);
    bool isLicenceDropdownReadOnly = Model.User.IsDorlavex == false && isCurrentUser == false;
    
    bool showLDAPOption = master.IsLDAP && Model.User.IsDorlavex == false;
    bool showSSOOption = Model.SAMLEnabled && Model.User.IsDorlavex == false;

    Exception ldapException = null;
    if (showLDAPOption)
    {
        try
        {
            new LDAP(master).GetUsernames();
        }
        catch (Exception ex)
        {
            ldapException = ex;
        }
    }

    var languages = LanguageHelper.GetSupportedCultures();

    ViewBag.Header = Model.User.ID != 0 ? (Model.User.Name ?? Model.User.Username) : LanguageResources.Language.NewUser;

    var isExternalUser = Model.User.DorlavexLicence == "External";
    

#line default
#line hidden

WriteLiteral("\r\n\r\n");

#line 48 "..\..\Areas\Administration\Views\User\Index.cshtml"
 
    DefineSection("scripts", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Html.RenderScriptBundle("administration-user-index-js2"));

WriteLiteral("\r\n    <script");

WriteAttribute("nonce", Tuple.Create(" nonce=\"", 1339), Tuple.Create("\"", 1378)
, Tuple.Create(Tuple.Create("", 1347), Tuple.Create<System.Object, System.Int32>(HttpContext.Current.GetNonce()
, 1347), false)
);

WriteLiteral(" type=\"text/javascript\">\r\n        var USERID = \"");

Write(Model.GlobalUserId);

WriteLiteral("\";\r\n        var USER_SPECIFIC_PROFILE_ID = ");

Write(Model.User.Profile != null && Model.User.Profile.IsUserProfile ? Model.User.Profile.ID.ToString() : "null");

WriteLiteral(";\r\n        var IS_LDAP_CONFIGURED = ");

Write(master.IsLDAP ? "true" : "false");

WriteLiteral(";\r\n        var ENHANCED_SAML_SECURITY_ON = ");

Write(master.EnhancedSamlSecurityOn ? "true" : "false");

WriteLiteral(";\r\n");

        if (Model.User.CRMRestriction != null)
        {
            var existingCRMRestriction = Html.SafelyBootstrapJsonString(Model.User.CRMRestriction);

Write("var EXISTING_CRM_RESTRICTION = ");

WriteLiteral(" ");

Write(existingCRMRestriction);

WriteLiteral(";");

WriteLiteral("\r\n");

        }
        else
        {

Write("var EXISTING_CRM_RESTRICTION = {};");

        }

WriteLiteral("        var IS_CRM_RESTRICTION_AVAILABLE = ");

Write(Model.IsCRMRestrictionAvailable ? "true" : "false");

WriteLiteral(";\r\n        var RESTRICTED_PROFILE_SETTINGS = ");

Write(Html.SafelyBootstrapJsonString(Model.RestrictedProfileSettingsJSON));

WriteLiteral(";\r\n        var SHOW_SSO_SYNC_WARNINGS = ");

Write(Model.ShowSSOSyncWarnings ? "true" : "false");

WriteLiteral(";\r\n        var MISSING_PASSWORD = ");

Write(Model.User.Password == null ? "true" : "false");

WriteLiteral(";\r\n    </script>\r\n");

WriteLiteral("    ");

Write(Html.RenderScriptBundle("models-queryXml"));

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Html.RenderScriptBundle("views-administration-user-index"));

WriteLiteral("\r\n");

    });
    
#line default
#line hidden

WriteLiteral("\r\n");

#line 111 "..\..\Areas\Administration\Views\User\Index.cshtml"
 
    DefineSection("stylesheets", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Html.RenderStylesheetBundle("administration-user"));

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Html.RenderStylesheetBundle("shared-profileSettings"));

WriteLiteral("\r\n    ");

WriteLiteral("\r\n    <style>\r\n        .page-body {\r\n            padding: 10px;\r\n        }\r\n\r\n" +
"        .caret {\r\n            float: none;\r\n        }\r\n\r\n        .checkbox-list-outer {\r\n" +
"            margin-top: 10px;\r\n        }\r\n\r\n        button[data-id='btnSaveProfile'] {\r\n" +
"            float: right;\r\n        }\r\n\r\n        legend {\r\n            cursor: pointer;\r\n" +
"        }\r\n\r\n        #usage {\r\n            margin-top: 5px;\r\n        }\r\n\r\n" +
"        input:-webkit-autofill {\r\n            -webkit-box-shadow: 0 0 0px 1000px white inset;\r\n" +
"        }\r\n\r\n        data-truncated {\r\n            text-decoration: underline;\r\n" +
"            border: none;\r\n            color: blue;\r\n            cursor: pointer;\r\n" +
"        }\r\n\r\n        #usage_chart {\r\n            bottom: 0px;\r\n            display: block;\r\n" +
"            left: 0px;\r\n            position: absolute;\r\n            right: 0px;\r\n" +
"            top: 35px;\r\n        }\r\n\r\n        #insufficientPrivileges {\r\n" +
"            margin-top: 1em;\r\n        }\r\n        \r\n        .no-gutter {\r\n" +
"          margin-right: 0;\r\n          margin-left: 0;\r\n        }\r\n        \r\n" +
"        .no-gutter > [class*=\"col-\"] {\r\n          padding-right: 0;\r\n          padding-left: 0;\r\n" +
"        }\r\n        \r\n       .display-flex-center {\r\n           display:flex;\r\n" +
"           align-items:center;\r\n       }\r\n       \r\n       .margin-right-16 {\r\n" +
"        margin-right: 16px;\r\n       }\r\n       \r\n       a.disabled {\r\n" +
"           pointer-events: none;\r\n       }\r\n    </style>\r\n");

    });
    
#line default
#line hidden

WriteLiteral("\r\n<div class=\"loading-overlay\" data-id=\"main\">\r\n    <div class=\"toolbar right\">\r\n" +
"            <span id=\"userSearchField\"></span>\r\n");

#line 186 "..\..\Areas\Administration\Views\User\Index.cshtml"
             if (!Cloudy.Is || !Model.User.IsDorlavex)
            {
                if (Model.AllowResetPassword)
                {

#line default
#line hidden
WriteLiteral("                <button class=\"btn btn-default\" data-id=\"btnResetPwd\" data-help=\"Ad" +
"ministration_Users_ResetPassword\">");

#line 188 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                    Write(LanguageResources.Language.ResetPassword);

#line default
#line hidden
WriteLiteral("</button>\r\n");

#line 189 "..\..\Areas\Administration\Views\User\Index.cshtml"
                }
            }

#line default
#line hidden
WriteLiteral("            <a");

WriteAttribute("href", Tuple.Create(" href=\"", 4655), Tuple.Create("\"", 4690)
            
            #line 191 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 4662), Tuple.Create<System.Object, System.Int32>(Url.Action("Users", "Home")
            
            #line default
            #line hidden
, 4662), false)
);

WriteLiteral(" data-id=\"btnClose\" class=\"btn btn-default\">");

#line 191 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                           Write(LanguageResources.Language.Close);

#line default
#line hidden
WriteLiteral("</a>\r\n            <button class=\"btn btn-primary\" data-id=\"btnSave\">");

#line 192 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                Write(LanguageResources.Language.Save);

#line default
#line hidden
WriteLiteral("</button>\r\n        </div>\r\n    <div>\r\n");

#line 194 "..\..\Areas\Administration\Views\User\Index.cshtml"
        
        var isLicencesDisabled = isExternalUser;
        

#line default
#line hidden
WriteLiteral("\r\n        <ul id=\"tabs\" class=\"nav nav-tabs\">\r\n            <li class=\"active\"><a hr" +
"ef=\"#tab_user\" data-toggle=\"tab\">");

#line 199 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                      Write(LanguageResources.Language.User);

#line default
#line hidden
WriteLiteral("</a> </li>\r\n");

#line 200 "..\..\Areas\Administration\Views\User\Index.cshtml"
            if (Model.User.ID != 0)
            {
                if (Model.CanAdministerUsersProfiles)
                {

#line default
#line hidden
WriteLiteral("                    <li><a href=\"#tab_profile\" data-toggle=\"tab\">");

#line 203 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                              Write(LanguageResources.Language.Profile);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 204 "..\..\Areas\Administration\Views\User\Index.cshtml"
                }
                if (Model.CanAdministerUsersDatabaseAccess && !isLicencesDisabled)
                {

#line default
#line hidden
WriteLiteral("                    <li><a href=\"#tab_database\" data-toggle=\"tab\">");

#line 206 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                               Write(LanguageResources.Language.Databases);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 207 "..\..\Areas\Administration\Views\User\Index.cshtml"
                }
#line default
#line hidden
WriteLiteral("                <li class=\"hidden-tab\"><a href=\"#tab_crmRestriction\" data-toggle=\"tab\"" +
">");

#line 208 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                             Write(LanguageResources.Language.CRMRestrictions);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 209 "..\..\Areas\Administration\Views\User\Index.cshtml"
                if (Model.CanAdministerFavourites && !isLicencesDisabled)
                {

#line default
#line hidden
WriteLiteral("                    <li><a href=\"#tab_favourite\" data-toggle=\"tab\">");

#line 211 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                              Write(LanguageResources.Language.Favourites);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 212 "..\..\Areas\Administration\Views\User\Index.cshtml"
                }
                if (Model.CanAdministerDashboards && !isLicencesDisabled)
                {

#line default
#line hidden
WriteLiteral("                    <li><a href=\"#tab_dashboard\" data-toggle=\"tab\">");

#line 214 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                              Write(LanguageResources.Language.Dashboards);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 215 "..\..\Areas\Administration\Views\User\Index.cshtml"
                }
#line default
#line hidden
WriteLiteral("                <li class=\"hidden-tab\"><a href=\"#tab_settings\" data-toggle=\"tab\">");

#line 216 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                           Write(LanguageResources.Language.Settings);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

WriteLiteral("                <li><a href=\"#tab_usage\" data-toggle=\"tab\">");

#line 219 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                       Write(LanguageResources.Language.Usage);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

WriteLiteral("                <li class=\"hidden-tab\"><a href=\"#tab_audit\" data-toggle=\"tab\">");

#line 221 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Audit);

#line default
#line hidden
WriteLiteral("</a></li>\r\n                <li><a href=\"#tab_logs\" data-toggle=\"tab\">");

#line 222 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        Write(LanguageResources.Language.QueryLogs);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 223 "..\..\Areas\Administration\Views\User\Index.cshtml"
            }
#line default
#line hidden
WriteLiteral("        </ul>\r\n\r\n        <div class=\"tab-content dorlavex-tab-content noselect\">\r\n     " +
"       <div class=\"tab-pane in active\" id=\"tab_user\">\r\n                <div c" +
"lass=\"container-fluid\">\r\n                    <form data-id=\"frmUserDetails\" " +
"autocomplete=\"off\">\r\n                        <input type=\"hidden\" name=\"UserID" +
"\"");

WriteAttribute("value", Tuple.Create(" value=\"", 6901), Tuple.Create("\"", 6928)
            
            #line 228 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 6909), Tuple.Create<System.Object, System.Int32>(Model.GlobalUserId
            
            #line default
            #line hidden
, 6909), false)
);

WriteLiteral(" />\r\n                        <div class=\"row\">\r\n\r\n                            <div class" +
"=\"col-sm-6 col-md-3\">\r\n\r\n                                <div class=\"form-group\">" +
"\r\n                                    <label class=\"control-label\" for=\"UserNa" +
"me\">");

#line 235 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                     Write(LanguageResources.Language.Username);

#line default
#line hidden
WriteLiteral(" *</label>\r\n                                    <input type=\"text\" name=\"UserName\" cla" +
"ss=\"form-control required\" data-id=\"txtUsername\" maxlength=\"50\" ");

#line 236 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                     Write(isLicenceDropdownReadOnly ? "" : "readonly");

#line default
#line hidden
WriteLiteral(" value=\"");

#line 236 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                           Write(Model.User.Username.Trim());

#line default
#line hidden
WriteLiteral("\" />\r\n");

#line 237 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    if (ldapException != null)
                                    {

#line default
#line hidden
WriteLiteral("                                        <div class=\"error\">");

#line 239 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                      Write(LanguageResources.Language.LDAPConnectionFailed);

#line default
#line hidden
WriteLiteral(" ");

#line 239 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                   Write(ldapException.Message);

#line default
#line hidden
WriteLiteral("</div>\r\n");

#line 240 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    }

#line default
#line hidden
WriteLiteral("\r\n");

#line 242 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                     if (showLDAPOption || Model.User.IsLDAPAuthenticated)
                                    {

#line default
#line hidden
WriteLiteral(@"                                        <div class=""checkbox"">
                                            <label>
                                                <input ");

#line 245 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.IsLDAPAuthenticated ? "checked" : "");

#line default
#line hidden
WriteLiteral(" name=\"LDAPAuthenticated\" type=\"checkbox\" value=\"true\" data-boolean data-help=\"Admi" +
"nistration_User_LDAPAuthentication\" id=\"LDAPAuthenticated\"/>");

#line 245 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                               Write(LanguageResources.Language.LDAPAuthenticated_Q);

#line default
#line hidden
WriteLiteral("\r\n                                            </label>\r\n                            " +
"            </div>\r\n");

#line 248 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    }
#line default
#line hidden
WriteLiteral("                                    ");

#line 249 "..\..\Areas\Administration\Views\User\Index.cshtml"
                               if (showSSOOption || Model.User.IsSSOAuthenticated)
                                    {

#line default
#line hidden
WriteLiteral(@"                                        <div class=""checkbox"">
                                            <label>
                                                <input ");

#line 252 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.IsSSOAuthenticated ? "checked" : "");

#line default
#line hidden
WriteLiteral(" name=\"SAMLAuthenticated\" type=\"checkbox\" value=\"true\" data-boolean id=\"SAMLAuthenti" +
"cated\" />");

#line 252 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                               Write(LanguageResources.Language.SAMLAuthenticated_Q);

#line default
#line hidden
WriteLiteral("\r\n                                            </label>\r\n                            " +
"            </div>\r\n");

#line 255 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    }

#line default
#line hidden
WriteLiteral("                                </div>\r\n\r\n                                <div class=\"for" +
"m-group\">\r\n                                    <label class=\"control-label\">");

#line 259 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.DisplayName);

#line default
#line hidden
WriteLiteral(" *</label>\r\n                                    <input type=\"text\" id=\"displayName\" name=\"" +
"DisplayName\" class=\"form-control required\" maxlength=\"150\"");

WriteAttribute("value", Tuple.Create(" value=\"", 9310), Tuple.Create("\"", 9334)
            
            #line 260 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 9318), Tuple.Create<System.Object, System.Int32>(Model.User.Name
            
            #line default
            #line hidden
, 9318), false)
);

WriteLiteral(" />\r\n                                    <div id=\"displayNameSyncWarning\" class=\"text-" +
"danger\" hidden>&#9888; ");

#line 261 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                     Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 265 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Language_);

#line default
#line hidden
WriteLiteral(@"</label>
                                    <select class=""form-control"" name=""Language"">
                                        <option value=""""></option>
");

#line 267 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                         foreach (var culture in languages)
                                        {

#line default
#line hidden
WriteLiteral("                                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 10086), Tuple.Create("\"", 10114)
            
            #line 269 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 10094), Tuple.Create<System.Object, System.Int32>(culture.Name
            
            #line default
            #line hidden
, 10094), false)
);

WriteLiteral(" ");

#line 269 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                          Write(Model.User.Language == culture.Name ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 269 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                  Write(culture.NativeName);

#line default
#line hidden
WriteLiteral(" (");

#line 269 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                     Write(culture.Name);

#line default
#line hidden
WriteLiteral(")</option>\r\n");

#line 270 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                    </select>\r\n                                </div" +
">\r\n\r\n                                <div class=\"form-group\">\r\n                 " +
"                   <label class=\"control-label\">");

#line 275 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Timezone);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control validate-auto" +
"complete\" maxlength=\"50\" name=\"Timezone\" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 10651), Tuple.Create("\"", 10679)
            
            #line 276 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 10659), Tuple.Create<System.Object, System.Int32>(Model.User.Timezone
            
            #line default
            #line hidden
, 10659), false)
);

WriteLiteral(" data-id=\"txtTimezone\" />\r\n                                </div>\r\n\r\n               " +
"                 <div class=\"form-group\">\r\n                                    " +
"<label class=\"control-label\">");

#line 280 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.ShowSplashScreen);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <select class=\"form-control\" name=\"Sho" +
"wSplash\">\r\n                                        <option value=\"true\" ");

#line 282 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                        Write(Model.User.ShowSplash ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 282 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                     Write(LanguageResources.Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                        <option value=\"false\" ");

#line 283 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                         Write(!Model.User.ShowSplash ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 283 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                      Write(LanguageResources.Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                    </select>\r\n                          " +
"      </div>\r\n                            </div>\r\n\r\n                            <" +
"div class=\"col-sm-6 col-md-3\">\r\n\r\n                                <div class=\"form" +
"-group\">\r\n                                    <label class=\"control-label\">");

#line 289 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Email);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" id=\"email\"" +
" type=\"email\" name=\"Email\" maxlength=\"150\"");

WriteAttribute("value", Tuple.Create(" value=\"", 11718), Tuple.Create("\"", 11743)
            
            #line 290 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 11726), Tuple.Create<System.Object, System.Int32>(Model.User.Email
            
            #line default
            #line hidden
, 11726), false)
);

WriteLiteral(" ");

#line 290 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                 Write(Model.User.IsTemplate ? "disabled" : "");

#line default
#line hidden
WriteLiteral(" />\r\n                                    <div id=\"emailSyncWarning\" class=\"text-dang" +
"er\" hidden>&#9888; ");

#line 291 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                               Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 295 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Phone);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" id=\"phone\"" +
" type=\"text\" name=\"Phone\" maxlength=\"50\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12304), Tuple.Create("\"", 12329)
            
            #line 296 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 12312), Tuple.Create<System.Object, System.Int32>(Model.User.Phone
            
            #line default
            #line hidden
, 12312), false)
);

WriteLiteral(" />\r\n                                    <div id=\"phoneSyncWarning\" class=\"text-danger" +
"\" hidden>&#9888; ");

#line 297 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                             Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 301 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Mobile);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" id=\"mobile\"" +
" type=\"text\" name=\"Mobile\" maxlength=\"150\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12851), Tuple.Create("\"", 12877)
            
            #line 302 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 12859), Tuple.Create<System.Object, System.Int32>(Model.User.Mobile
            
            #line default
            #line hidden
, 12859), false)
);

WriteLiteral(" />\r\n                                    <div id=\"mobileSyncWarning\" class=\"text-dang" +
"er\" hidden>&#9888; ");

#line 303 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                             Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 307 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Home);

#line default
#line hidden
WriteLiteral(@"</label>
                                    <select class=""form-control"" name=""HomeDashboardID"">
                                        <option value=""""></option>
");

#line 309 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                         foreach (var db in Model.User.AllDashboards.OrderBy(d => d.Name))
                                        {

#line default
#line hidden
WriteLiteral("                                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 13648), Tuple.Create("\"", 13669)
            
            #line 311 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 13656), Tuple.Create<System.Object, System.Int32>(db.ID
            
            #line default
            #line hidden
, 13656), false)
);

WriteLiteral(" ");

#line 311 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                   Write(Model.User.HomeDashboardID == db.ID ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 311 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                   Write(db.Name);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 312 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral(@"                                    </select>
                                </div>
                            </div>

                            <div class=""col-sm-6 col-lg-6"">

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 319 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Group);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" id=\"group\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14214), Tuple.Create("\"", 14243)
            
            #line 320 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 14222), Tuple.Create<System.Object, System.Int32>(Model.User.GroupName
            
            #line default
            #line hidden
, 14222), false)
);

WriteLiteral(" data-id=\"txtGroup\" type=\"text\" name=\"Group\" ");

#line 320 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                           Write(Html.DisableIf(!Model.CanAdministerAllUsers));

#line default
#line hidden
WriteLiteral(@" />
                                    <div id=""groupSyncWarning"" class=""text-danger"" hidden>&#9888; ");

#line 321 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                      Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 325 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Territory);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" id=\"territo" +
"ry\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14819), Tuple.Create("\"", 14848)
            
            #line 326 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 14827), Tuple.Create<System.Object, System.Int32>(Model.User.Territory
            
            #line default
            #line hidden
, 14827), false)
);

WriteLiteral(" data-id=\"txtTerritory\" type=\"text\" name=\"Territory\" ");

#line 326 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                            Write(Html.DisableIf(!Model.CanAdministerAllUsers));

#line default
#line hidden
WriteLiteral(@" />
                                    <div id=""territorySyncWarning"" class=""text-danger"" hidden>&#9888; ");

#line 327 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                              Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral(@"</div>
                                </div>

                                <div class=""form-group"">
                                    <label class=""control-label"">");

#line 331 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(LanguageResources.Language.Team);

#line default
#line hidden
WriteLiteral("</label>\r\n                                    <input class=\"form-control\" maxlength=" +
"\"50\" id=\"team\"");

WriteAttribute("value", Tuple.Create(" value=\"", 15441), Tuple.Create("\"", 15465)
            
            #line 332 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 15449), Tuple.Create<System.Object, System.Int32>(Model.User.Team
            
            #line default
            #line hidden
, 15449), false)
);

WriteLiteral(" data-id=\"txtTeam\" type=\"text\" name=\"Team\" ");

#line 332 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                  Write(Html.DisableIf(!Model.CanAdministerAllUsers));

#line default
#line hidden
WriteLiteral(@" />
                                    <div id=""teamSyncWarning"" class=""text-danger"" hidden>&#9888; ");

#line 333 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                         Write(string.Format(LanguageResources.Language.MightBeOverwrittenBySSO_, Model.IDPDisplayName ?? LanguageResources.Language.IdPNameUnavailable));

#line default
#line hidden
WriteLiteral("</div>\r\n                                </div>\r\n                            </div>\r\n" +
"                        </div>\r\n\r\n");

#line 337 "..\..\Areas\Administration\Views\User\Index.cshtml"
                        if (Model.User.ID == 0)
                        {

#line default
#line hidden
WriteLiteral("                            <div class=\"row\">\r\n                                <fi" +
"eldset id=\"divPassword\" ");

#line 340 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                          Write(Html.HideIf(master.IsLDAP && !master.IsSMTPAvailable));

#line default
#line hidden
WriteLiteral(" data-smtp=\"");

#line 340 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                          Write(master.IsSMTPAvailable);

#line default
#line hidden
WriteLiteral("\" data-ldap=\"");

#line 340 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                  Write(master.IsLDAP);

#line default
#line hidden
WriteLiteral("\">\r\n                                    <legend>");

#line 341 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                       Write(LanguageResources.Language.Password);

#line default
#line hidden
WriteLiteral("</legend>\r\n\r\n                                    <div class=\"col-sm-6 col-md-3\">\r\n\r\n " +
"                                       <div id=\"divPasswordDetails\" >\r\n");

#line 346 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                             if (master.IsSMTPAvailable)
                                            {

#line default
#line hidden
WriteLiteral(@"                                                <div class=""checkbox"">
                                                    <label>
                                                        <input type=""checkbox"" name=""AutogeneratePassword"" value=""true"" checked data-boolean data-help=""Administration_User_AutogeneratePassword"" />");

#line 349 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                                                                                                              Write(LanguageResources.Language.AutogeneratePassword);

#line default
#line hidden
WriteLiteral("\r\n                                                    </label>\r\n                        " +
"                        </div>\r\n");

#line 352 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                            }
#line default
#line hidden
WriteLiteral(@"                                            <div class=""checkbox"">
                                                <label>
                                                    <input type=""checkbox"" name=""ForceChange"" value=""true"" checked data-boolean data-help=""Administration_User_ForcePasswordChange"" />");

#line 355 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                 Write(LanguageResources.Language.ForcePasswordChange);

#line default
#line hidden
WriteLiteral(@"
                                                </label>
                                            </div>
                                        </div>
");

#line 358 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        if (master.IsSMTPAvailable)
                                        {

#line default
#line hidden
WriteLiteral("                                            <div class=\"checkbox\" id=\"divEmailDetails\">\r\n " +
"                                               <label>\r\n                           " +
"                         <input type=\"checkbox\" name=\"EmailDetails\" value=\"true\" " +
"data-boolean=\"true\" id=\"EmailDetails\" />");

#line 362 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                          Write(LanguageResources.Language.EmailDetailsToUser);

#line default
#line hidden
WriteLiteral("\r\n                                                </label>\r\n                           " +
"                 </div>\r\n");

#line 365 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                    </div>\r\n\r\n                                    " +
"<div id=\"divPasswordEntry\" ");

#line 368 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                        Write(Html.HideIf(master.IsLDAP));

#line default
#line hidden
WriteLiteral(">\r\n                                        <div id=\"divNewAndConfirmPassword\" ");

#line 369 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                       Write(Html.HideIf(master.IsSMTPAvailable));

#line default
#line hidden
WriteLiteral(">\r\n                                            <div class=\"col-sm-6 col-md-3\">\r\n\r\n   " +
"                                             <div class=\"form-group\">\r\n        " +
"                                            <label class=\"control-label\">");

#line 372 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                            Write(LanguageResources.Language.NewPassword);

#line default
#line hidden
WriteLiteral("</label>\r\n                                                    <input class=\"form-contr" +
"ol\" type=\"password\" name=\"NewPassword\" maxlength=\"50\" />\r\n                " +
"                                </div>\r\n\r\n                                         " +
"       <div class=\"form-group\">\r\n                                               " +
"     <label class=\"control-label\">");

#line 376 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                            Write(LanguageResources.Language.ConfirmPassword);

#line default
#line hidden
WriteLiteral("</label>\r\n                                                    <input class=\"form-contr" +
"ol\" type=\"password\" name=\"ConfirmPassword\" maxlength=\"50\" />\r\n               " +
"                                 </div>\r\n                                          " +
"  </div>\r\n                                            <div class=\"col-sm-6 col-md-3" +
"\">\r\n");

WriteLiteral("                                                ");

#line 380 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                           Write(UI.PasswordPolicy(master));

#line default
#line hidden
WriteLiteral("\r\n                                            </div>\r\n                            " +
"            </div>\r\n                                    </div>\r\n                " +
"                </fieldset>\r\n                            </div>\r\n");

#line 385 "..\..\Areas\Administration\Views\User\Index.cshtml"
                        }

#line default
#line hidden
WriteLiteral("\r\n                        <div class=\"row\">\r\n                            <fieldset" +
">\r\n                                <legend>");

#line 388 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   Write(LanguageResources.Language.Licence);

#line default
#line hidden
WriteLiteral("</legend>\r\n\r\n                                <div class=\"col-xs-12\">\r\n              " +
"                      <div class=\"row\">\r\n");

#line 392 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        
                                        var isFullLicence = Model.User.DorlavexLicence == "Full";
                                        var isViewerLicence = Model.User.DorlavexLicence == "Viewer";
                                        var isPartnerLicence = Model.User.DorlavexLicence == "Partner";
                                        var isFullDisabled = (!Model.User.IsDorlavex && !isFullLicence && Model.AvailableFullLicences < 1);
                                        var isViewerDisabled = (!Model.User.IsDorlavex && !isViewerLicence && Model.AvailableViewerLicences < 1);

                                        var hasCRMLicence = Model.User.CRMLicence;
                                        var hasRebatesLicence = Model.User.RebatesLicence;
                                        var isNotEditable = (!Model.User.IsDorlavex && !isPartnerLicence);
                                        var isCRMDisabled = isNotEditable && !hasCRMLicence && Model.AvailableCRMLicences < 1;
                                        var isRebatesDisabled = isNotEditable && !hasRebatesLicence && Model.AvailableRebatesLicences < 1;

                                        

#line default
#line hidden
WriteLiteral("\r\n                                        <div class=\"col-sm-6 col-md-3 for" +
"m-group\">\r\n                                            <label class=\"control-labe" +
"l\">");

#line 405 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                    Write(LanguageResources.Language.Licence);

#line default
#line hidden
WriteLiteral("</label>\r\n                                            <select class=\"form-control\" name=" +
"\"DorlavexLicence\" ");

#line 406 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                         Write(isPartnerLicence | isExternalUser | isCurrentUser ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">\r\n");

#line 407 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        if (isExternalUser)
                                        {

#line default
#line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 22164), Tuple.Create("\"", 22224)
            
            #line 409 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 22172), Tuple.Create<System.Object, System.Int32>("External"
            
            #line default
            #line hidden
, 22172), false)
);

WriteLiteral(">");

#line 409 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                    Write(LanguageResources.Language.External);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 410 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
                                        else
                                        {

#line default
#line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 22470), Tuple.Create("\"", 22526)
            
            #line 412 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 22478), Tuple.Create<System.Object, System.Int32>("None"
            
            #line default
            #line hidden
, 22478), false)
);

WriteLiteral("></option>\r\n");

WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 22598), Tuple.Create("\"", 22654)
            
            #line 414 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 22606), Tuple.Create<System.Object, System.Int32>("Full"
            
            #line default
            #line hidden
, 22606), false)
);

WriteLiteral(" ");

#line 414 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                 Write(isFullLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(" ");

#line 414 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                    Write(isFullDisabled ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">");

#line 414 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                             Write(LanguageResources.Language.Full);

#line default
#line hidden
WriteLiteral(" ");

#line 414 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                       Write(isFullDisabled ? string.Format("({0})", LanguageResources.Language.NoLicencesRemaining) : "");

#line default
#line hidden
WriteLiteral("</option>\r\n");

WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 22902), Tuple.Create("\"", 22960)
            
            #line 415 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 22910), Tuple.Create<System.Object, System.Int32>("Viewer"
            
            #line default
            #line hidden
, 22910), false)
);

WriteLiteral(" ");

#line 415 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                   Write(isViewerLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(" ");

#line 415 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                       Write(isViewerDisabled ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">");

#line 415 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                               Write(LanguageResources.Language.Viewer);

#line default
#line hidden
WriteLiteral(" ");

#line 415 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                    Write(isViewerDisabled ? string.Format("({0})", LanguageResources.Language.NoLicencesRemaining) : "");

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 416 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                         if (Model.ShowPartnerLicenceType || isPartnerLicence)
                                                        {

#line default
#line hidden
WriteLiteral("                                                        <option");

WriteAttribute("value", Tuple.Create(" value=\"", 23387), Tuple.Create("\"", 23446)
            
            #line 418 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 23395), Tuple.Create<System.Object, System.Int32>("Partner"
            
            #line default
            #line hidden
, 23395), false)
);

WriteLiteral(" ");

#line 418 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                  Write(isPartnerLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 418 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                Write(LanguageResources.Language.Partner);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 419 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                        }
                                        }

#line default
#line hidden
WriteLiteral("                                            </select>\r\n                              " +
"          </div>\r\n");

#line 422 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        if (@Model.IsCRMEnabled && !isLicencesDisabled)
                                        {

#line default
#line hidden
WriteLiteral("                                            <div class=\"col-sm-6 col-md-3 form-group\"" +
">\r\n                                                <label class=\"control-label\">");

#line 424 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                        Write(LanguageResources.Language.CRM);

#line default
#line hidden
WriteLiteral("</label>\r\n                                                <select class=\"form-control\"" +
" name=\"CRMLicence\" required>\r\n                                                    <option value=\"true\" ");

#line 426 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                    Write(hasCRMLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(" ");

#line 426 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                          Write(isCRMDisabled ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">");

#line 426 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                  Write(LanguageResources.Language.Yes);

#line default
#line hidden
WriteLiteral(" ");

#line 426 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                           Write(isCRMDisabled ? string.Format("({0})", LanguageResources.Language.NoLicencesRemaining) : "");

#line default
#line hidden
WriteLiteral("</option>\r\n                                                    <option value=\"false\" ");

#line 427 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                     Write(!hasCRMLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 427 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                           Write(LanguageResources.Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                </select>\r\n                " +
"                            </div>\r\n");

#line 430 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                        ");

#line 431 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   if (@Model.IsRebatesEnabled && !isLicencesDisabled)
                                        {

#line default
#line hidden
WriteLiteral("                                            <div class=\"col-sm-6 col-md-3 form-group\"" +
">\r\n                                                <label class=\"control-label\">");

#line 433 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                        Write(LanguageResources.Language.Rebates);

#line default
#line hidden
WriteLiteral("</label>\r\n                                                <select class=\"form-control\"" +
" name=\"RebatesLicence\" required>\r\n                                                    <option value=\"true\" ");

#line 435 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                        Write(hasRebatesLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(" ");

#line 435 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                Write(isRebatesDisabled ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">");

#line 435 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                        Write(LanguageResources.Language.Yes);

#line default
#line hidden
WriteLiteral(" ");

#line 435 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                 Write(isRebatesDisabled ? string.Format("({0})", LanguageResources.Language.NoLicencesRemaining) : "");

#line default
#line hidden
WriteLiteral("</option>\r\n                                                    <option value=\"false\" ");

#line 436 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                         Write(!hasRebatesLicence ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 436 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                 Write(LanguageResources.Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                </select>\r\n                " +
"                            </div>\r\n");

#line 439 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                    </div>\r\n                                </div>\r\n " +
"                           </fieldset>\r\n                        </div>\r\n\r\n");

#line 443 "..\..\Areas\Administration\Views\User\Index.cshtml"
                        if (!isExternalUser)
                        {

#line default
#line hidden
WriteLiteral("                        <div class=\"row\">\r\n                            <fieldset>\r" +
"\n                                <legend>");

#line 445 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   Write(LanguageResources.Language.Permissions);

#line default
#line hidden
WriteLiteral(@"</legend>

                                <div class=""col-sm-6 col-md-3"">
                                    <label data-id=""lblPermissions"">
");

WriteLiteral("                                        ");

#line 448 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   Write(LanguageResources.Language.General);

#line default
#line hidden
WriteLiteral("\r\n                                        <span class=\"text-light\" name=\"Permissions" +
"-count\"></span>\r\n                                    </label>\r\n                  " +
"                  <div class=\"checkbox-list\" name=\"Permissions\">\r\n              " +
"                          <div class=\"checkbox\">\r\n                               " +
"             <label>\r\n                                                <input ");

#line 453 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.IsLocked ? "checked" : "");

#line default
#line hidden
WriteLiteral(" type=\"checkbox\" name=\"IsLocked\" value=\"true\" data-boolean ");

#line 453 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                          Write(Model.User.IsDorlavex || isPartnerLicence ? "disabled" : "");

#line default
#line hidden
WriteLiteral("/>");

#line 453 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                               Write(LanguageResources.Language.AccountLocked);

#line default
#line hidden
WriteLiteral(@"
                                            </label>
                                        </div>
                                        <div class=""checkbox"">
                                            <label>
                                                <input ");

#line 458 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.Settings.Any(s => s.Name.ToLower() == "logquery") && Model.User.Settings.Single(s => s.Name.ToLower() == "logquery").Value.ToLower() == "true" ? "checked" : "");

#line default
#line hidden
WriteLiteral(" type=\"checkbox\" name=\"Logging\" value=\"true\" data-boolean />");

#line 458 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                                                                                                                                               Write(LanguageResources.Language.DetailedLogs);

#line default
#line hidden
WriteLiteral(@"
                                            </label>
                                        </div>
                                    </div>
                                </div>

                                <div class=""col-sm-6 col-md-3"">
                                    <label data-id=""lblFolders"">
");

WriteLiteral("                                        ");

#line 465 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   Write(LanguageResources.Language.Folders);

#line default
#line hidden
WriteLiteral("\r\n                                        <span class=\"text-light\" name=\"Folders-cou" +
"nt\"></span>\r\n                                    </label>\r\n                             " +
"       <div class=\"checkbox-list\" name=\"Folders\" data-checklist>\r\n");

#line 469 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                         foreach (var folder in master.Folders)
                                        {

#line default
#line hidden
WriteLiteral("                                            <div class=\"checkbox\">\r\n                  " +
"                              <label>\r\n                                          " +
"      <input ");

#line 472 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.UserFolders.Any(f => f.FolderID == folder.ID) ? "checked" : "");

#line default
#line hidden
WriteLiteral(" type=\"checkbox\" value=\"");

#line 472 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                          Write(folder.ID);

#line default
#line hidden
WriteLiteral("\" data-number />");

#line 472 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                       Write(folder.Name.ToString().Trim());

#line default
#line hidden
WriteLiteral("\r\n                                                </label>\r\n                          " +
"                  </div>\r\n");

#line 475 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                    </div>\r\n                                </div>\r" +
"\n\r\n                                <div class=\"col-sm-6 col-md-3\">\r\n             " +
"                       <label data-id=\"lblExports\">\r\n");

WriteLiteral("                                        ");

#line 481 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                   Write(LanguageResources.Language.CustomActions);

#line default
#line hidden
WriteLiteral("\r\n                                        <span class=\"text-light\" name=\"Exports-cou" +
"nt\"></span>\r\n                                    </label>                              " +
"   \r\n                                    <div class=\"checkbox-list\" name=\"Exports\"" +
" data-checklist>\r\n");

#line 485 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                         foreach (var export in master.Exports.Where(e => e.Type.ToLower() == "Query".ToLower()))
                                        {
                                                string name = export.Name.Trim();
                                            if (!string.IsNullOrWhiteSpace(export.GroupName))
                                            {
                                                name += " (" + export.GroupName.Trim() + ")";
                                            }

#line default
#line hidden
WriteLiteral("                                            <div class=\"checkbox\">\r\n                  " +
"                              <label>\r\n                                          " +
"      <input ");

#line 493 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(Model.User.Exports.Any(e => e.ID == export.ID) ? "checked" : "");

#line default
#line hidden
WriteLiteral(" type=\"checkbox\" value=\"");

#line 493 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                         Write(export.ID);

#line default
#line hidden
WriteLiteral("\" data-number />");

#line 493 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                      Write(name);

#line default
#line hidden
WriteLiteral("\r\n                                                </label>\r\n                          " +
"                  </div>\r\n");

#line 496 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        }
#line default
#line hidden
WriteLiteral("                                    </div>\r\n                                </div>\r" +
"\n                            </fieldset>\r\n                        </div>\r\n");

#line 499 "..\..\Areas\Administration\Views\User\Index.cshtml"
                        }
                        
#line default
#line hidden
WriteLiteral("\r\n");

#line 500 "..\..\Areas\Administration\Views\User\Index.cshtml"
                   
                        if(Model.CanAdministerAllUsers)
                        {
                       

#line default
#line hidden
WriteLiteral("                            <div class=\"row\">\r\n                                <fieldset>\r\n  " +
"                                  <legend>");

#line 505 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                       Write(LanguageResources.Language.TemplateUser);

#line default
#line hidden
WriteLiteral("</legend>\r\n                                    <div class=\"col-sm-12 col-md-3 form-grou" +
"p\">\r\n                                        <label class=\"control-label\">");

#line 507 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                Write(LanguageResources.Language.UseAsATemplateForAutomaticallyCreatingUserAccounts);

#line default
#line hidden
WriteLiteral("</label>\r\n                                        <select class=\"form-control\" name=\"Te" +
"mplateUser\" required ");

#line 508 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                         Write(isCurrentUser | isPartnerLicence ? "disabled" : "");

#line default
#line hidden
WriteLiteral(">\r\n                                            <option value=\"true\" ");

#line 509 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(Model.User.IsTemplate ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 509 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                         Write(LanguageResources.Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option value=\"false\" ");

#line 510 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                             Write(!Model.User.IsTemplate ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 510 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                          Write(LanguageResources.Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                        </select>\r\n                    " +
"                </div>\r\n                                </fieldset>\r\n              " +
"              </div>\r\n");

#line 514 "..\..\Areas\Administration\Views\User\Index.cshtml"
                        }
#line default
#line hidden
WriteLiteral("                    </form>\r\n                </div>\r\n            </div>\r\n\r\n");

#line 518 "..\..\Areas\Administration\Views\User\Index.cshtml"
            if (Model.CanAdministerUsersProfiles)
            {
                var profiles = Model.Profiles;
                var restrictedProfiles = Model.RestrictedProfileNames;
                if (!Model.CanAdministerProfiles)
                {
                    profiles = profiles.Where(p => !p.ProfileSettings.Any(ps => ps.Value && ps.Name.StartsWith("Administration_"))).ToList();
                }
                if (Model.User.Profile != null && !profiles.Contains(Model.User.Profile) && !Model.User.Profile.IsUserProfile)
                {
                    profiles.Add(Model.User.Profile);
                }

#line default
#line hidden
WriteLiteral("                <div class=\"tab-pane\" id=\"tab_profile\">\r\n                    <form" +
" data-id=\"frmProfile\" autocomplete=\"off\">\r\n                        <div class=\"ro" +
"w\">\r\n                            <div class=\"col-sm-7 col-md-6\">\r\n               " +
"                 <div class=\"form-group row\">\r\n                                " +
"    <div class=\"col-xs-12\">\r\n                                        <label cla" +
"ss=\"control-label\" for=\"ProfileID\">");

#line 536 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                               Write(LanguageResources.Language.Profile);

#line default
#line hidden
WriteLiteral(@"</label>
                                    </div>
                                </div>
                                <div class=""form-group row no-gutter display-flex display-flex-center"">
                                    <div class=""col-xs-8 margin-right-16"">
                                        <select class=""form-control"" name=""ProfileID"">
                                            <option value="""" ");

#line 542 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                            Write(Model.User.Profile == null ? "selected" : "");

#line default
#line hidden
WriteLiteral("></option>\r\n                                            <option value=\"user\" ");

#line 543 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                             Write(Model.User.Profile != null && Model.User.Profile.IsUserProfile ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 543 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                       Write(LanguageResources.Language.UserSpecific);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 544 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                             foreach (var profile in profiles.OrderBy(p => p.Name))
                                            {

#line default
#line hidden
WriteLiteral("                                                <option data-restricted=\"");

#line 545 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                Write(restrictedProfiles.Contains(profile.Name));

#line default
#line hidden
WriteLiteral("\"");

WriteAttribute("value", Tuple.Create("\r\n                                                        value=\"", 33856), Tuple.Create("\"", 33932)
            
            #line 546 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 33921), Tuple.Create<System.Object, System.Int32>(profile.ID
            
            #line default
            #line hidden
, 33921), false)
);

WriteLiteral("\r\n                                                        ");

#line 547 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                   Write(Model.User.Profile != null && Model.User.Profile.ID == profile.ID ? "selected" : "");

#line default
#line hidden
WriteLiteral("\r\n                                                        data-is-system=\"");

#line 548 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                   Write(profile.IsSystemProfile.ToString().ToLower());

#line default
#line hidden
WriteLiteral("\"\r\n");

WriteLiteral("                                                        ");

#line 549 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                   Write(profile.Name == "Viewer" ? "data-is-viewer-profile" : "");

#line default
#line hidden
WriteLiteral("\r\n");

WriteLiteral("                                                        ");

#line 550 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                   Write(profile.Name == "External" ? "data-is-external-profile" : "");

#line default
#line hidden
WriteLiteral(">\r\n");

WriteLiteral("                                                    ");

#line 551 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                               Write(profile.Name);

#line default
#line hidden
WriteLiteral(" ");

#line 551 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                 Write(profile.IsSystemProfile ? "(" + LanguageResources.Language.System + ")" : "");

#line default
#line hidden
WriteLiteral("\r\n                                                </option>\r\n");

#line 553 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                            }
#line default
#line hidden
WriteLiteral("                                            <option value=\"copy\">");

#line 554 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                           Write(LanguageResources.Language.CopyProfileFromAnotherUser);

#line default
#line hidden
WriteLiteral("</option>\r\n                                        </select>\r\n                     " +
"                   <div id=\"copyFromUserDialog\"></div>\r\n                         " +
"               <p id=\"insufficientPrivileges\" class=\"error\" style=\"display: none\"" +
">");

#line 556 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                   Write(LanguageResources.Language.InsufficientPrivileges);

#line default
#line hidden
WriteLiteral("</p>\r\n                                    </div>\r\n                                " +
"    <div id=\"btnEditProfileWrapper\" \r\n                                         d" +
"ata-toggle=\"tooltip\"\r\n                                         data-trigger=\"hover" +
"\"\r\n                                         data-container=\"body\"\r\n            " +
"                             data-title=\"");

#line 561 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                        Write(LanguageResources.Language.SystemProfilesCannotBeEdited);

#line default
#line hidden
WriteLiteral("\"\r\n                                         data-placement=\"top\"\r\n               " +
"                          >\r\n                                        <a target=\"_" +
"blank\" id=\"btnEditProfile\">");

#line 564 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                               Write(LanguageResources.Language.EditForEveryone);

#line default
#line hidden
WriteLiteral(@"</a>
                                    </div>
                                </div>
                            </div>
                        </div>
                    </form>
                    <div data-id=""divProfileSettings""></div>
                </div>
");

#line 571 "..\..\Areas\Administration\Views\User\Index.cshtml"
            }

#line default
#line hidden
WriteLiteral("\r\n");

#line 573 "..\..\Areas\Administration\Views\User\Index.cshtml"
            if (Model.CanAdministerUsersDatabaseAccess)
            {

#line default
#line hidden
WriteLiteral("                <div class=\"tab-pane\" id=\"tab_database\">\r\n                    <div " +
"class=\"tab-toolbar clearfix\">\r\n                        <div class=\"toolbar left\">" +
"\r\n                            <button class=\"btn btn-default btn-ico\" data-id=\"" +
"btnUp\"");

WriteAttribute("title", Tuple.Create(" title=\"", 36284), Tuple.Create("\"", 36325)
            
            #line 577 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36292), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.PromoteDatabaseSequence
            
            #line default
            #line hidden
, 36292), false)
);

WriteLiteral(" disabled><i class=\'ico-arrow-up\'></i></button>\r\n                            <button" +
" class=\"btn btn-default btn-ico\" data-id=\"btnDown\"");

WriteAttribute("title", Tuple.Create(" title=\"", 36460), Tuple.Create("\"", 36500)
            
            #line 578 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 36468), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.DemoteDatabaseSequence
            
            #line default
            #line hidden
, 36468), false)
);

WriteLiteral(" disabled><i class=\'ico-arrow-down\'></i></button>\r\n                        </div>\r" +
"\n                    </div>\r\n                    <div data-id=\"table\" class=\"" +
"tab-table loading-overlay\"></div>\r\n                </div>\r\n");

#line 583 "..\..\Areas\Administration\Views\User\Index.cshtml"
            }

#line default
#line hidden
WriteLiteral("\r\n            <div class=\"tab-pane\" id=\"tab_crmRestriction\"></div>\r\n\r\n");

#line 586 "..\..\Areas\Administration\Views\User\Index.cshtml"
            if (Model.CanAdministerFavourites)
            {

#line default
#line hidden
WriteLiteral("                <div class=\"tab-pane\" id=\"tab_favourite\">\r\n                    <div" +
" class=\"tab-toolbar clearfix\">\r\n                        <div class=\"toolbar left" +
"\">\r\n                            <button class=\"btn btn-default\" data-id=\"btnDel" +
"ete\"");

WriteAttribute("title", Tuple.Create(" title=\"", 37114), Tuple.Create("\"", 37147)
            
            #line 589 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 37122), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.DeleteFavourite
            
            #line default
            #line hidden
, 37122), false)
);

WriteLiteral(" disabled>");

#line 589 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                               Write(LanguageResources.Language.Delete);

#line default
#line hidden
WriteLiteral("</button>\r\n                        </div>\r\n                        <div class=\"to" +
"olbar right\">\r\n                            <div class=\"btn-group\">\r\n              " +
"                  <button data-id=\"btnIsSubscribed\" class=\"btn btn-default\" data-" +
"help=\"Administration_User_Favourites_IsSubscribed\">");

#line 592 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                         Write(LanguageResources.Language.IsSubscribed);

#line default
#line hidden
WriteLiteral(@"</button>
                            </div>
                            <div class=""btn-group"">
                                <button data-id=""btnIsOwner"" class=""btn btn-default"" data-help=""Administration_User_Favourites_IsOwner"">");

#line 595 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                Write(LanguageResources.Language.IsOwner);

#line default
#line hidden
WriteLiteral("</button>\r\n                            </div>\r\n                            <div class" +
"=\"btn-group\" data-id=\"dsDatabase\">\r\n                                <button class" +
"=\"btn btn-default dropdown-toggle\" data-toggle=\"dropdown\"");

WriteAttribute("title", Tuple.Create(" title=\"", 37967), Tuple.Create("\"", 37993)
            
            #line 597 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 37975), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.Database
            
            #line default
            #line hidden
, 37975), false)
);

WriteLiteral(" data-help=\"Administration_User_Favourites_Database\">");

#line 597 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                                                         Write(LanguageResources.Language.Database);

#line default
#line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                                <ul class=\"" +
"dropdown-menu pull-right\">\r\n                                    <li data-value=\"\" d" +
"ata-default=\"true\"><a>");

#line 599 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                              Write(LanguageResources.Language.All);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 600 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                     foreach (var userDatabase in Model.User.UserDatabases)
                                    {

#line default
#line hidden
WriteLiteral("                                        <li data-value=\"");

#line 602 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(userDatabase.DatabaseID);

#line default
#line hidden
WriteLiteral("\"><a>");

#line 602 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                               Write(userDatabase.Database.DisplayName);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 603 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    }
#line default
#line hidden
WriteLiteral("                                </ul>\r\n                            </div>\r\n     " +
"                   </div>\r\n                    </div>\r\n\r\n                    <d" +
"iv data-id=\"table\" class=\"tab-table loading-overlay\"></div>\r\n                </" +
"div>\r\n");

#line 610 "..\..\Areas\Administration\Views\User\Index.cshtml"
            }

#line default
#line hidden
WriteLiteral("\r\n");

#line 612 "..\..\Areas\Administration\Views\User\Index.cshtml"
            if (Model.CanAdministerDashboards)
            {

#line default
#line hidden
WriteLiteral("                <div class=\"tab-pane\" id=\"tab_dashboard\">\r\n                    <div" +
" class=\"tab-toolbar clearfix\">\r\n                        <div class=\"toolbar left" +
"\">\r\n                            <button class=\"btn btn-default\" data-id=\"btnDel" +
"ete\"");

WriteAttribute("title", Tuple.Create(" title=\"", 39136), Tuple.Create("\"", 39169)
            
            #line 615 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 39144), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.DeleteDashboard
            
            #line default
            #line hidden
, 39144), false)
);

WriteLiteral(" disabled>");

#line 615 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                               Write(LanguageResources.Language.Delete);

#line default
#line hidden
WriteLiteral("</button>\r\n                            ");

WriteLiteral("\r\n                        </div>\r\n                    </div>\r\n\r\n                " +
"    <div data-id=\"table\" class=\"tab-table loading-overlay\"></div>\r\n            " +
"    </div>\r\n");

#line 620 "..\..\Areas\Administration\Views\User\Index.cshtml"
            }

#line default
#line hidden
WriteLiteral("\r\n            <div class=\"tab-pane \" id=\"tab_settings\">\r\n                <div cla" +
"ss=\"tab-toolbar clearfix\">\r\n                    <div class=\"toolbar left\">\r\n     " +
"                   <button class=\"btn btn-default\" data-id=\"btnAdd\"");

WriteAttribute("title", Tuple.Create(" title=\"", 40043), Tuple.Create("\"", 40077)
            
            #line 624 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 40051), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.AddConfiguration
            
            #line default
            #line hidden
, 40051), false)
);

WriteLiteral(">");

#line 624 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                             Write(LanguageResources.Language.New);

#line default
#line hidden
WriteLiteral("</button>\r\n                        <button class=\"btn btn-default\" data-id=\"btnDel" +
"ete\"");

WriteAttribute("title", Tuple.Create(" title=\"", 40178), Tuple.Create("\"", 40215)
            
            #line 625 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 40186), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.DeleteConfiguration
            
            #line default
            #line hidden
, 40186), false)
);

WriteLiteral(" disabled>");

#line 625 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                  Write(LanguageResources.Language.Delete);

#line default
#line hidden
WriteLiteral(@"</button>
                    </div>
                </div>
                <div data-id=""table"" class=""tab-table loading-overlay""></div>
            </div>

            <div class=""tab-pane "" id=""tab_usage"">
                <div class=""tab-toolbar clearfix"">
                    <div class=""toolbar right top"">
                        <div class=""btn-group"">
                            <div class=""btn-group"" data-id=""dsDatabase"">
                                <button class=""btn btn-default dropdown-toggle"" data-toggle=""dropdown""");

WriteAttribute("title", Tuple.Create(" title=\"", 40788), Tuple.Create("\"", 40814)
            
            #line 635 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 40796), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.Database
            
            #line default
            #line hidden
, 40796), false)
);

WriteLiteral(">");

#line 635 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                                       Write(LanguageResources.Language.Database);

#line default
#line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                                <ul class=\"" +
"dropdown-menu pull-right\">\r\n                                    <li data-value=\"\"><a" +
">");

#line 637 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    Write(LanguageResources.Language.All);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 638 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                     foreach (var userDatabase in Model.User.UserDatabases)
                                    {

#line default
#line hidden
WriteLiteral("                                        <li data-value=\"");

#line 640 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                  Write(userDatabase.DatabaseID);

#line default
#line hidden
WriteLiteral("\"><a>");

#line 640 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                               Write(userDatabase.Database.DisplayName);

#line default
#line hidden
WriteLiteral("</a></li>\r\n");

#line 641 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                    }
#line default
#line hidden
WriteLiteral(@"                                </ul>
                            </div>
                            <div class=""btn-group"" data-id=""dsPeriod"">
                                <button class=""btn btn-default dropdown-toggle"" data-toggle=""dropdown""");

WriteAttribute("title", Tuple.Create(" title=\"", 41563), Tuple.Create("\"", 41587)
            
            #line 644 "..\..\Areas\Administration\Views\User\Index.cshtml"
, Tuple.Create(Tuple.Create("", 41571), Tuple.Create<System.Object, System.Int32>(LanguageResources.Language.Period
            
            #line default
            #line hidden
, 41571), false)
);

WriteLiteral(">1 ");

#line 644 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                               Write(LanguageResources.Language.Month);

#line default
#line hidden
WriteLiteral(" <span class=\"caret\"></span></button>\r\n                                <ul class=\"" +
"dropdown-menu pull-right\">\r\n                                    <li data-value=\"1" +
"\"><a>1 ");

#line 646 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        Write(LanguageResources.Language.Month);

#line default
#line hidden
WriteLiteral("</a></li>\r\n                                    <li data-value=\"3\"><a>3 ");

#line 647 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        Write(LanguageResources.Language.Months);

#line default
#line hidden
WriteLiteral("</a></li>\r\n                                    <li data-value=\"6\"><a>6 ");

#line 648 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                        Write(LanguageResources.Language.Months);

#line default
#line hidden
WriteLiteral("</a></li>\r\n                                    <li data-value=\"12\"><a>12 ");

#line 649 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                          Write(LanguageResources.Language.Months);

#line default
#line hidden
WriteLiteral(@"</a></li>
                                </ul>
                            </div>
                        </div>
                    </div>
                </div>
                <div data-id=""chart"" id=""usage_chart""></div>
            </div>

            <div class=""tab-pane "" id=""tab_audit"">
                <div class=""toolbar"">
                    <button class=""btn btn-default"" data-id=""btnRefresh"">");

#line 659 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                   Write(LanguageResources.Language.Refresh);

#line default
#line hidden
WriteLiteral("</button>\r\n                    <button class=\"btn btn-default\" data-id=\"btnPurge" +
"\">");

#line 660 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                  Write(LanguageResources.Language.Purge);

#line default
#line hidden
WriteLiteral(@"</button>
                </div>
                <div data-id=""table"" class=""tab-table loading-overlay""></div>
            </div>

            <div class=""tab-pane"" id=""tab_logs"">
                <div class=""toolbar"">
                    <button class=""btn btn-default"" data-id=""btnRefresh"" style=""margin-right: 3px;"">");

#line 666 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                                   Write(LanguageResources.Language.Refresh);

#line default
#line hidden
WriteLiteral("</button>\r\n                    <button class=\"btn btn-default\" data-id=\"btnPurge\" " +
"data-help=\"Administration_User_Purge\">");

#line 667 "..\..\Areas\Administration\Views\User\Index.cshtml"
                                                                                               Write(LanguageResources.Language.Purge);

#line default
#line hidden
WriteLiteral(@"</button>
                </div>
                <div data-id=""table"" id=""logs"" class=""tab-table loading-overlay""></div>
            </div>
        </div>
    </div>
</div>


");

#line 674 "..\..\Areas\Administration\Views\User\Index.cshtml"
 
    DefineSection("dialogs", () => {

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Dialog.ChangePassword(Html));

WriteLiteral("\r\n");

WriteLiteral("    ");

Write(Dialog.Choose(Html));

WriteLiteral("\r\n\r\n    <div id=\"dgAddConfig\" class=\"modal dorlavex-dialog\">\r\n        <div class=\"modal-dialog\">\r\n" +
"            <div class=\"modal-content\">\r\n                <div class=\"modal-header\">\r\n" +
"                    <h4 class=\"modal-title\">");

Write(LanguageResources.Language.UserSetting);

WriteLiteral("</h4>\r\n                </div>\r\n                <div class=\"modal-body\">\r\n                    <form>\r\n" +
"                        <input type=\"hidden\" name=\"UserID\" />\r\n" +
"                        <input type=\"hidden\" name=\"ID\" data-number />\r\n" +
"                        <div class=\"form-group\">\r\n                            <label for=\"Name\">");

Write(LanguageResources.Language.Name);

WriteLiteral(" *</label>\r\n                            <input class=\"form-control required\" maxlength=\"50\" name=\"Name\" type=\"text\" />\r\n" +
"                        </div>\r\n                        <div class=\"form-group\">\r\n" +
"                            <label for=\"Value\">");

Write(LanguageResources.Language.Value);

WriteLiteral(" *</label>\r\n                            <input class=\"form-control required\" maxlength=\"250\" name=\"Value\" type=\"text\" />\r\n" +
"                        </div>\r\n                    </form>\r\n                </div>\r\n" +
"                <div class=\"modal-footer\">\r\n                    <button class=\"btn btn-default\" id=\"btnCancel\">");

Write(LanguageResources.Language.Cancel);

WriteLiteral("</button>\r\n                    <button class=\"btn btn-primary\" id=\"btnSave\">");

Write(LanguageResources.Language.Save);

WriteLiteral("</button>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n" +
"    <div id=\"dgRestriction\" data-testid=\"dgRestriction\" class=\"modal dorlavex-dialog\">\r\n" +
"        <div class=\"modal-dialog\">\r\n            <div class=\"modal-content\">\r\n" +
"                <div class=\"modal-header\">\r\n                    <h4 class=\"modal-title\">\r\n");

WriteLiteral("                        ");

Write(LanguageResources.Language.Restriction);

WriteLiteral("\r\n                        <span id=\"UserName\"></span> ");

Write(LanguageResources.Language.On);

WriteLiteral("\r\n                        <span id=\"DatabaseName\"></span>\r\n                    </h4>\r\n" +
"                </div>\r\n                <div class=\"modal-body noselect\">\r\n");

WriteLiteral("                    ");

Write(Html.Partial("_Split"));

WriteLiteral("\r\n                </div>\r\n                <div class=\"modal-footer\">\r\n" +
"                    <button class=\"btn btn-danger left\" data-id=\"btnDelete\" data-help=\"Administration_Split_Delete\">");

Write(LanguageResources.Language.Delete);

WriteLiteral("</button>\r\n                    <button class=\"btn btn-danger left\" data-id=\"btnClear\" data-help=\"Administration_Split_Clear\">");

Write(LanguageResources.Language.Clear);

WriteLiteral("</button>\r\n                    <button class=\"btn btn-default\" data-id=\"btnCancel\">");

Write(LanguageResources.Language.Cancel);

WriteLiteral("</button>\r\n                    <button class=\"btn btn-primary\" data-id=\"btnSave\">");

Write(LanguageResources.Language.Save);

WriteLiteral("</button>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n");

    });

#line default
#line hidden

        }
    }
}
#pragma warning restore 1591
