#pragma warning disable 1591

namespace ASP
{
    #line hidden
    
    #line 14 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System;
    
    #line default
    #line hidden
    
    #line 15 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    
    #line default
    #line hidden
    
    #line 16 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    
    #line default
    #line hidden
    
    #line 17 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Linq;
    
    #line default
    #line hidden
    
    #line 18 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    
    #line default
    #line hidden
    
    #line 19 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Text.RegularExpressions;
    
    #line default
    #line hidden
    
    #line 20 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web;
    
    #line default
    #line hidden
    
    #line 21 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Helpers;
    
    #line default
    #line hidden
    
    #line 22 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Mvc;
    
    #line default
    #line hidden
    
    #line 23 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Mvc.Ajax;
    
    #line default
    #line hidden
    
    #line 24 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Mvc.Html;
    
    #line default
    #line hidden
    
    #line 25 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Routing;
    
    #line default
    #line hidden
    
    #line 26 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    #line 27 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.UI;
    
    #line default
    #line hidden
    
    #line 28 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Web.WebPages;
    
    #line default
    #line hidden
    
    #line 29 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using System.Globalization;
    
    #line default
    #line hidden
    
    #line 30 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using Microsoft.CSharp.RuntimeBinder;
    
    #line default
    #line hidden
    
    #line 32 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using Dorlavex.MultiLingual.LanguageResources;
    
    #line default
    #line hidden
    using System;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Script.Serialization;
    using System.Web.WebPages;
    using Microsoft.CSharp.RuntimeBinder;
    using System.Runtime.CompilerServices;
    #line 6 "..\..\Areas\Administration\Views\Home\Users.cshtml"
    using Dorlavex.Content.help;
    
    #line default
    #line hidden
    using Dorlavex.Areas.Administration.Controllers;
    using Dorlavex.Areas.Administration.ViewModels;
    using Dorlavex.Controllers;
    using Dorlavex.Models.Master;
    
    #line 33 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using Dorlavex.Extensions;
    
    #line default
    #line hidden
    
    #line 34 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    using Dorlavex.Areas.Administration.Controllers;
    
    #line default
    #line hidden
    using Shared;
    using Shared.Extensions;
    using static Shared.Extensions.DateExtensions;
    using static Shared.Extensions.EnumExtensions;
    using static Shared.Extensions.StringExtensions;
    using Shared.Models;
    using Shared.Web;
    using Dorlavex;
    using UserControllerHelpers = Dorlavex.Areas.Administration.Controllers.UserControllerHelpers;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "5.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/UsersDialogs.cshtml")]
    public class _Page_Areas_Administration_Views_Home_UsersDialogs_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Areas.Administration.ViewModels.UserDialogsPartialViewModel>
    {
        public _Page_Areas_Administration_Views_Home_UsersDialogs_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

#line 35 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
    var distinctGroups = Model.DistinctGroups;
    var distinctTerritories = Model.DistinctTerritories;
    var distinctTeams = Model.DistinctTeams;
    var supportedCultures = LanguageHelper.GetSupportedCultures();   

#line default
#line hidden
WriteLiteral("\r\n");

#line 40 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
Write(Dialog.ChangePassword(Html));

#line default
#line hidden
WriteLiteral("\r\n");

#line 41 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
Write(Dialog.Choose(Html));

#line default
#line hidden
WriteLiteral("\r\n<div id=\"dgCloneUser\" class=\"modal dorlavex-dialog\">\r\n    <div class=\"modal-dialog\">\r\n        " +
"<div class=\"modal-content\">\r\n            <div class=\"modal-header\">\r\n                " +
"<h4 class=\"modal-title\">");

#line 45 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.CloneUser);

#line default
#line hidden
WriteLiteral("</h4>\r\n            </div>\r\n            <div class=\"modal-body large noselect\">\r\n   " +
"             <form>\r\n                    <input type=\"hidden\" name=\"userID\" />\r\n   " +
"                 <div class=\"form-group\">\r\n                        <label class=\"con" +
"trol-label\" for=\"UserName\">");

#line 50 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                  Write(Language.Username);

#line default
#line hidden
WriteLiteral("</label>\r\n                        <input class=\"form-control required\" data-id=\"txtUsername\" type=\"text\" name=\"UserName\" maxlength=\"50\" />\r\n" +
"                    </div>\r\n                    <div class=\"form-group\">\r\n" +
"                        <label class=\"control-label\" for=\"DisplayName\">");

#line 53 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                   Write(Language.DisplayName);

#line default
#line hidden
WriteLiteral("</label>\r\n                        <input class=\"form-control required\" type=\"text\"" +
" name=\"DisplayName\" maxlength=\"50\" />\r\n                    </div>\r\n");

#line 55 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    
                    if (Model.Master.IsLDAP)
                    {

#line default
#line hidden
WriteLiteral("                        <div class=\"checkbox\">\r\n                            " +
"<label>\r\n                                <input type=\"checkbox\" name=\"LDAP" +
"Authenticated\" value=\"true\" data-help=\"Administration_User_LDAPAuthentication\" data-boolean=\"true\" checked />");

#line 60 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                          Write(Language.LDAPAuthenticated_Q);

#line default
#line hidden
WriteLiteral("\r\n                            </label>\r\n                        </div> ");

#line 62 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    }
                    else
                    {

#line default
#line hidden
WriteLiteral("                        <input type=\"hidden\" name=\"LDAPAuthenticated\" data-bool" +
"ean=\"true\" />");

#line 66 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    }

#line default
#line hidden
WriteLiteral("                    <div class=\"checkbox\">\r\n                        <label data-help=\"Administration_UsersClone_CopyPersonalFavourites\">\r\n" +
"                            <input type=\"checkbox\" name=\"CopyPersonalFavourit" +
"es\" value=\"true\" checked=\"checked\" data-boolean=\"true\" />");

#line 68 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                              Write(Language.CopyPersonalFavourites);

#line default
#line hidden
WriteLiteral("\r\n                        </label>\r\n                    </div>\r\n                  " +
"  <div id=\"divPassword\">\r\n                        <div class=\"form-group\">\r\n   " +
"                         <label class=\"control-label\" for=\"NewPassword\">");

#line 72 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.NewPassword);

#line default
#line hidden
WriteLiteral("</label>\r\n                            <input class=\"form-control required\" type=\"pa" +
"ssword\" name=\"NewPassword\" maxlength=\"50\" />\r\n                        </div>\r\n" +
"                        <div class=\"form-group\">\r\n                            <label class=\"control-label\" for=\"ConfirmPassword\">");

#line 76 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                             Write(Language.ConfirmPassword);

#line default
#line hidden
WriteLiteral("</label>\r\n                            <input class=\"form-control required\" type=\"" +
"password\" name=\"ConfirmPassword\" maxlength=\"50\" />\r\n                        </div>\r\n" +
"                        ");

#line 78 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            Write(UI.PasswordPolicy(Model.Master));

#line default
#line hidden
WriteLiteral("\r\n                        <div class=\"checkbox\">\r\n                            " +
"<label data-help=\"Administration_User_ForcePasswordChange\">\r\n" +
"                                <input type=\"checkbox\" name=\"ForceChange\"" +
" value=\"true\" checked=\"checked\" data-boolean=\"true\" />");

#line 80 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                   Write(Language.ForcePasswordChange);

#line default
#line hidden
WriteLiteral("\r\n                            </label>\r\n                        </div>\r\n" +
"                    </div>\r\n                </form>\r\n            </div>\r\n            " +
"<div class=\"modal-footer\">\r\n                <button class=\"btn btn-default\" id" +
"=\"btnCancel\">");

#line 87 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                 Write(Language.Cancel);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-primary\" id=\"btnSave\">");

#line 88 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                Write(Language.Save);

#line default
#line hidden
WriteLiteral(@"</button>
            </div>
        </div>
    </div>
</div>
<div id=""dgImport"" class=""modal dorlavex-dialog"">
    <div class=""modal-dialog"">
        <div class=""modal-content"">
            <div class=""modal-header"">
                <h4 class=""modal-title pull-left"">");

#line 94 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                           Write(Language.ImportUsers);

#line default
#line hidden
WriteLiteral("</h4>\r\n");

#line 95 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                if (!Model.Master.IsLDAP)
                {

#line default
#line hidden
WriteLiteral("                    <div id=\"invalidPasswordWarning\" hidden=\"hidden\">\r\n                " +
"        <i class=\"ico-info\"></i> ");

#line 97 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                  Write(Language.InvalidPasswordsAreDisplayedInRedIfYouContinueTheseUsersWillNeedTheirPasswordsResetBeforeTheyCanSignIn);

#line default
#line hidden
WriteLiteral("\r\n                    </div>");

#line 98 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                }

#line default
#line hidden
WriteLiteral("            </div>\r\n            <div class=\"modal-body noselect\">\r\n           " +
"     <div data-id=\"fileUpload\" class=\"panel\">\r\n                    <p>\r\n     " +
"                   ");

#line 104 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.SelectACSVFileContainingTheDetailsOfUsersToBeImported);

#line default
#line hidden
WriteLiteral("<br />");

#line 104 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                       Write(Language.TheFileIsToBeFormattedInTheFollowingOrder);

#line default
#line hidden
WriteLiteral(":<ol>\r\n                            <li>");

#line 105 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.User_Name);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 106 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.DisplayName);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 107 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Email);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 108 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Phone);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 109 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Mobile);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 110 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Territory);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 111 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Group);

#line default
#line hidden
WriteLiteral("</li>\r\n                            <li>");

#line 112 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Password);

#line default
#line hidden
WriteLiteral("</li>\r\n                        </ol>\r\n                    </p>\r\n                  " +
"  <form id=\"uploader\">\r\n                        <div class=\"form-group\">\r\n" +
"                            <label class=\"control-label\" for=\"file\">");

#line 115 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                          Write(Language.Filename);

#line default
#line hidden
WriteLiteral(":</label>\r\n                            <input id=\"fileInput\" type=\"file\" multiple" +
">\r\n                        </div>\r\n                        <button data-id" +
"=\"btnUpload\" class=\"btn btn-success\">");

#line 117 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                               Write(Language.Upload);

#line default
#line hidden
WriteLiteral(@"</button>
                    </form>
                </div>
                <form class=""form"" data-id=""frm"">
                    <div data-id=""import_users"" class=""panel"">
                        <div id=""importtable""></div>
                    </div>
                    <div data-id=""import_privileges"" class=""panel"">
                        <div class=""row"">
                            <div class=""col-sm-6 col-md-3 form-group"">
                                <label class=""control-label"" for=""DorlavexLicence"">");

#line 125 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                              Write(Language.Licence);

#line default
#line hidden
WriteLiteral(@"</label>
                                <div class=""control-group"" data-id=""cgDorlavexLicence"">
                                    <select class=""form-control"" name=""DorlavexLicence"" data-id=""selDorlavexLicence"">
                                        <option value=""None""></option>
                                        <option value=""Full"">");

#line 128 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                       Write(Language.Full);

#line default
#line hidden
WriteLiteral("</option>\r\n                                        <option value=\"Viewer\">");

#line 129 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                         Write(Language.Viewer);

#line default
#line hidden
WriteLiteral(@"</option>
                                    </select>
                                    <span class=""help-block"" data-id=""spanLicenceError"">");

#line 131 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                      Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                </div>\r\n                            </div>\r\n");

#line 134 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            if (Model.IsCRMEnabled)
                            {

#line default
#line hidden
WriteLiteral("                                <div class=\"col-sm-6 col-md-3 form-group\">\r\n        " +
"                            <label class=\"control-label\" for=\"CRMLicence\">");

#line 136 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                  Write(Language.CRM);

#line default
#line hidden
WriteLiteral(@"</label>
                                    <div class=""control-group"" data-id=""cgCRMLicence"">
                                        <select class=""form-control"" name=""CRMLicence"" data-id=""selCRMLicence"">
                                            <option value=""false"">");

#line 139 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                             Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option value=\"true\">");

#line 140 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                            Write(Language.Yes);

#line default
#line hidden
WriteLiteral(@"</option>
                                        </select>
                                        <span class=""help-block"" data-id=""spanCRMLicenceError"">");

#line 142 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                          Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                    </div>\r\n                                </div>");

#line 144 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral("                            ");

#line 145 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                             if (Model.IsRebatesEnabled)
                            {

#line default
#line hidden
WriteLiteral("                                <div class=\"col-sm-6 col-md-3 form-group\">\r\n      " +
"                              <label class=\"control-label\" for=\"RebatesLicence" +
"\">");

#line 147 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.Rebates);

#line default
#line hidden
WriteLiteral(@"</label>
                                    <div class=""control-group"" data-id=""cgRebatesLicence"">
                                        <select class=""form-control"" name=""RebatesLicence"" data-id=""selRebatesLicence"">
                                            <option value=""false"">");

#line 150 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                             Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option value=\"true\">");

#line 151 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                            Write(Language.Yes);

#line default
#line hidden
WriteLiteral(@"</option>
                                        </select>
                                        <span class=""help-block"" data-id=""spanRebatesLicenceError"">");

#line 153 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                          Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                    </div>\r\n                                </d" +
"iv>");

#line 155 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral(@"                        </div>
                        <div class=""row"">
                            <div class=""col-sm-6 col-md-3 form-group"">
                                <label class=""control-label"" for=""GroupName"">");

#line 158 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                          Write(Language.Group);

#line default
#line hidden
WriteLiteral(@"</label>
                                <input class=""form-control"" type=""text"" data-id=""GroupName"" name=""GroupName"" maxlength=""50"" value=""");

#line 159 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                                 Write(Model.AuthorisationRequestor.CanAdminister("AllUsers") ? "" : Model.Master.User.GroupName);

#line default
#line hidden
WriteLiteral("\" ");

#line 159 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                                                                                                           Write(Html.DisableIf(!Model.AuthorisationRequestor.CanAdminister("AllUsers")));

#line default
#line hidden
WriteLiteral(" />\r\n                            </div>\r\n                            <div class" +
"=\"col-sm-6 col-md-3 form-group\">\r\n                                <label class=" +
"\"control-label\" for=\"Territory\">");

#line 162 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                          Write(Language.Territory);

#line default
#line hidden
WriteLiteral(@"</label>
                                <input class=""form-control"" type=""text"" data-id=""Territory"" name=""Territory"" maxlength=""50"" value=""");

#line 163 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                                  Write(Model.AuthorisationRequestor.CanAdminister("AllUsers") ? "" : Model.Master.User.Territory);

#line default
#line hidden
WriteLiteral("\" ");

#line 163 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                                                                                                               Write(Html.DisableIf(!Model.AuthorisationRequestor.CanAdminister("AllUsers")));

#line default
#line hidden
WriteLiteral(" />\r\n                            </div>\r\n                            <div class" +
"=\"col-sm-6 col-md-3 form-group\">\r\n                                <label class=" +
"\"control-label\" for=\"Team\">");

#line 166 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                              Write(Language.Team);

#line default
#line hidden
WriteLiteral(@"</label>
                                <input class=""form-control"" type=""text"" data-id=""Team"" name=""Team"" maxlength=""50"" value=""");

#line 167 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                           Write(Model.AuthorisationRequestor.CanAdminister("AllUsers") ? "" : Model.Master.User.Team);

#line default
#line hidden
WriteLiteral("\" ");

#line 167 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                                                                                        Write(Html.DisableIf(!Model.AuthorisationRequestor.CanAdminister("AllUsers")));

#line default
#line hidden
WriteLiteral(" />\r\n                            </div>\r\n                            <div class" +
"=\"checkbox\">\r\n                                <div class=\"col-sm-6 col-md-3\">\r\n");

#line 170 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   if (Model.Master.IsLDAP == false)  {

#line default
#line hidden
WriteLiteral("                                        <label>\r\n                              " +
"              <input type=\"checkbox\" name=\"forceChange\" value=\"true\" checke" +
"d data-boolean />");

#line 172 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                      Write(Language.ForcePasswordChange);

#line default
#line hidden
WriteLiteral("\r\n                                        </label>");

#line 173 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   }

#line default
#line hidden
WriteLiteral("                                </div>\r\n                                <div class" +
"=\"col-sm-6 col-md-3\">\r\n");

#line 175 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               if(Model.Master.IsSMTPAvailable) {

#line default
#line hidden
WriteLiteral("                                        <label>\r\n                              " +
"              <input type=\"checkbox\" name=\"emailDetails\" value=\"true\" check" +
"ed data-boolean />");

#line 177 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                  Write(Language.EmailDetailsToUser);

#line default
#line hidden
WriteLiteral("\r\n                                        </label>");

#line 178 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   }

#line default
#line hidden
WriteLiteral(@"                                </div>
                            </div>
                        </div>
                        <div class=""row"">
                            <div class=""col-sm-6 col-md-3"">
                                <label data-id=""lblPermissions"">");

#line 182 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                           Write(Language.Permissions);

#line default
#line hidden
WriteLiteral(@"</label>
                                <div class=""checkbox-list"" name=""Permissions"">
                                    <div class=""checkbox"">
                                        <label>
                                            <input type=""checkbox"" name=""Logging"" value=""true"" data-boolean />");

#line 185 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                           Write(Language.DetailedLogs);

#line default
#line hidden
WriteLiteral(@"
                                        </label>
                                    </div>
                                </div>
                            </div>
                            <div class=""col-sm-6 col-md-3"">
                                <label data-id=""lblFolders"">");

#line 189 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                       Write(Language.Folders);

#line default
#line hidden
WriteLiteral("</label>\r\n                                <div class=\"checkbox-list\" name=\"Folders" +
"\" data-checklist>\r\n");

#line 190 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                    foreach (var f in Model.Master.Folders)
                                    {

#line default
#line hidden
WriteLiteral("                                        <div class=\"checkbox\">\r\n" +
"                                            <label>\r\n" +
"                                                <input type=\"checkbox\" value=\"");

#line 193 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                      Write(f.ID);

#line default
#line hidden
WriteLiteral("\" data-number />");

#line 193 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                Write(f.Name.ToString().Trim());

#line default
#line hidden
WriteLiteral("\r\n                                            </label>\r\n" +
"                                        </div>");

#line 195 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                    }

#line default
#line hidden
WriteLiteral("                                </div>\r\n                            </div>\r\n" +
"                            <div class=\"col-sm-6 col-md-3\">\r\n                  " +
"              <label data-id=\"lblExports\">");

#line 198 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                           Write(Language.CustomActions);

#line default
#line hidden
WriteLiteral("</label>\r\n                                <div class=\"checkbox-list\" name=\"Export" +
"s\" data-checklist>\r\n");

#line 199 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                    foreach (var e in Model.Master.Exports)
                                    {
                                        var name = e.Name.ToString().Trim();

                                        if (e.GroupName != null)
                                        {
                                            name = name + " (" + e.GroupName.ToString().Trim() + ")";
                                        }

#line default
#line hidden
WriteLiteral("                                        <div class=\"checkbox\">\r\n" +
"                                            <label class=\"checkbox\">\r\n" +
"                                                <input type=\"checkbox\" value=\"");

#line 206 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                 Write(e.ID);

#line default
#line hidden
WriteLiteral("\" data-number />");

#line 206 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                           Write(name);

#line default
#line hidden
WriteLiteral("\r\n                                            </label>\r\n" +
"                                        </div>");

#line 208 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"

                                    }

#line default
#line hidden
WriteLiteral("                                </div>\r\n                            </div>\r\n         " +
"               </div>\r\n                    </div>\r\n");

#line 212 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    if (Model.AuthorisationRequestor.CanAdminister("UsersDatabaseAccess"))
                    {

#line default
#line hidden
WriteLiteral("                        <div data-id=\"import_databases\" class=\"panel\">\r\n            " +
"                <div id=\"importDatabasetable\"></div>\r\n                        " +
"</div>");

#line 215 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    }

#line default
#line hidden
WriteLiteral("                </form>\r\n            </div>\r\n            <div class=\"modal-foote" +
"r\">\r\n                <button class=\"btn btn-default\" data-id=\"btnCancel\">");

#line 218 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                               Write(Language.Cancel);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-info\" data-id=\"btnBack\">");

#line 219 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                          Write(Language.Back);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-success\" data-id=\"btnNext\">");

#line 220 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                              Write(Language.Next);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-primary\" data-id=\"btnSave\">");

#line 221 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                              Write(Language.Save);

#line default
#line hidden
WriteLiteral(@"</button>
            </div>
        </div>
    </div>
</div>
<div id=""dgRestriction"" data-testid=""dgRestriction"" class=""modal dorlavex-dialog"">
    <div class=""modal-dialog"">
        <div class=""modal-content"">
            <div class=""modal-header"">
                <h4 class=""modal-title"">");

#line 227 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.Restriction);

#line default
#line hidden
WriteLiteral(" <span id=\"UserName\"></span> ");

#line 227 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                              Write(Language.On);

#line default
#line hidden
WriteLiteral(" <span id=\"DatabaseName\"></span></h4>\r\n            </div>\r\n            <div cla" +
"ss=\"modal-body noselect\">\r\n                ");

#line 229 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                Write(Html.Partial("_Split"));

#line default
#line hidden
WriteLiteral(@"
            </div>
            <div class=""modal-footer"">
                <button class=""btn btn-danger left"" data-id=""btnDelete"" data-help=""Administration_Split_Delete"">");

#line 232 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                   Write(Language.Delete);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-danger left\" data-id=\"btnClear\" da" +
"ta-help=\"Administration_Split_Clear\">");

#line 233 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                 Write(Language.Clear);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-default\" data-id=\"btnCancel\">");

#line 234 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                               Write(Language.Cancel);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-primary\" data-id=\"btnSave\">");

#line 235 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                              Write(Language.Save);

#line default
#line hidden
WriteLiteral("</button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n<div id=\"restricti" +
"onsDialog\"></div>\r\n<div id=\"homeExcludedUsersDialog\" class=\"modal dorlavex-dialo" +
"g\">\r\n    <div class=\"modal-dialog\">\r\n        <div class=\"modal-content\">\r\n     " +
"       <div class=\"modal-header\">\r\n                <h4 class=\"modal-title\">");

#line 251 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.UsersExcludedFromBulkHomeUpdate);

#line default
#line hidden
WriteLiteral(@"</h4>
            </div>
            <div class=""modal-body noselect"">
                <p data-id=""excludedUsersDialogIntro""><!-- Populated by BulkUpdateDialog.js --></p>
                <ul data-id=""excludedUserList""></ul>
            </div>
            <div class=""modal-footer"">
                <button class=""btn btn-primary"" data-id=""btnClose"">");

#line 257 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                Write(Language.Close);

#line default
#line hidden
WriteLiteral(@"</button>
            </div>
        </div>
    </div>
</div>
<div id=""wzBulkUpdate"" class=""modal dorlavex-dialog"">
    <div class=""modal-dialog"">
        <div class=""modal-content"">
            <div class=""modal-header"">
                <h4 class=""modal-title"">");

#line 264 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.BulkUpdate);

#line default
#line hidden
WriteLiteral("</h4>\r\n                <a class=\"btn btn-default btn-ico right\" target=\"_blank\" href=" +
"\"");

#line 265 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                               Write(HelpURL.Dialog_BulkUpdate);

#line default
#line hidden
WriteLiteral("\"><i class=\"ico-help\"></i></a>\r\n            </div>\r\n            <div class=\"m" +
"odal-body\">\r\n                <div class=\"wizard-page\" data-wizard-page=\"confirmUs" +
"ers\">\r\n                    <h4>");

#line 270 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.ConfirmUsersToUpdate);

#line default
#line hidden
WriteLiteral(@"</h4>
                    <table class=""table"" data-id=""tbUserTable"">
                        <thead>
                            <tr>
                                <th class=""col-md-1 center"">");

#line 273 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                       Write(Language.Update);

#line default
#line hidden
WriteLiteral("</th>\r\n                                <th>");

#line 274 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               Write(Language.Name);

#line default
#line hidden
WriteLiteral("</th>\r\n                                <th>");

#line 275 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               Write(Language.Username);

#line default
#line hidden
WriteLiteral("</th>\r\n                                <th>");

#line 276 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               Write(Language.EmailAddress);

#line default
#line hidden
WriteLiteral(@"</th>
                            </tr>
                        </thead>
                        <tbody>
                            <!-- Populated by bulkUpdate.js -->
                        </tbody>
                    </table>
                </div>
                <div class=""wizard-page"" data-wizard-page=""general"">
                    <h4>");

#line 284 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.General);

#line default
#line hidden
WriteLiteral("</h4>\r\n                    <table class=\"table\" data-id=\"tbGeneral\">\r\n          " +
"              <tbody>\r\n");

#line 286 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           if (Model.Master.IsLDAP) {

#line default
#line hidden
WriteLiteral("                                <tr>\r\n                                    <td clas" +
"s=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'chLDAPAuthenticated\' /></td" +
">\r\n                                    <td class=\"col-md-4 toggle-row-on-click\">");

#line 288 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                        Write(Language.LDAPAuthenticated_Q);

#line default
#line hidden
WriteLiteral("</td>\r\n                                    <td>\r\n                                   " +
"     <div class=\"control-group\">\r\n                                            <s" +
"elect class=\"form-control\" data-id=\"selLDAPAuthenticated\">\r\n                   " +
"                             <option class=\"form-control\" value=\"true\" selected=" +
"\"selected\">");

#line 293 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                   Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                <option class=\"form-co" +
"ntrol\" value=\"false\">");

#line 294 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                           Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            </select>\r\n                  " +
"                      </div>\r\n                                    </td>\r\n       " +
"                         </tr>\r\n");

#line 299 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral("                            \r\n                            <tr>\r\n               " +
"                 <td class=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'" +
"chLanguage\' /></td>\r\n                                <td class=\"col-md-4 toggle-" +
"row-on-click\">");

#line 302 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.Language_);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"">
                                        <select class=""form-control"" data-id=""selLanguage"">
                                            <option value=""""></option>
");

#line 306 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                             foreach (CultureInfo culture in supportedCultures) {

#line default
#line hidden
WriteLiteral("                                                <option value=\"");

#line 307 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                             Write(culture.Name);

#line default
#line hidden
WriteLiteral("\" ");

#line 307 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                         Write(Model.Master.User.Language == culture.Name ? "selected" : "");

#line default
#line hidden
WriteLiteral(">");

#line 307 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                              Write(culture.NativeName);

#line default
#line hidden
WriteLiteral(" (");

#line 307 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                  Write(culture.Name);

#line default
#line hidden
WriteLiteral(")</option>\r\n");

#line 308 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                             }

#line default
#line hidden
WriteLiteral("                                        </select>\r\n                                   " +
" </div>\r\n                                </td>\r\n                            </tr" +
">\r\n                            <tr>\r\n                                <td class" +
"=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'chTimezone\' /></td>\r\n    " +
"                            <td class=\"col-md-4 toggle-row-on-click\">");

#line 313 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                  Write(Language.Timezone);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <input class=""form-control validate-autocomplete"" maxlength=""50"" name=""Timezone"" type=""text"" data-id=""txtTimezone"" />
                                </td>
                            </tr>

");

#line 318 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                             if (Model.AuthorisationRequestor.CanAdminister("AllUsers")) {

#line default
#line hidden
WriteLiteral("                                <tr>\r\n                                    <td cla" +
"ss=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'chGroup\' /></td>\r\n      " +
"                              <td class=\"col-md-4 toggle-row-on-click\">");

#line 320 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                        Write(Language.Group);

#line default
#line hidden
WriteLiteral("</td>\r\n                                    <td><input class=\"form-control\" type=\"te" +
"xt\" data-id=\"txtGroup\" data-provide=\"typeahead\" data-source=\'[\"");

#line 321 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                   Write(string.Join("\",\"", distinctGroups));

#line default
#line hidden
WriteLiteral("\"]\' autocomplete=\"off\" /></td>\r\n                                </tr>\r\n");

#line 322 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
WriteLiteral("                                <tr>\r\n                                    <td cla" +
"ss=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'chTerritory\' /></td>\r\n      " +
"                              <td class=\"col-md-4 toggle-row-on-click\">");

#line 324 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                         Write(Language.Territory);

#line default
#line hidden
WriteLiteral("</td>\r\n                                    <td><input class=\"form-control\" type=\"te" +
"xt\" data-id=\"txtTerritory\" data-provide=\"typeahead\" data-source=\'[\"");

#line 325 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                           Write(string.Join("\",\"", distinctTerritories));

#line default
#line hidden
WriteLiteral("\"]\' autocomplete=\"off\" /></td>\r\n                                </tr>\r\n");

#line 326 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
WriteLiteral("                                <tr>\r\n                                    <td cla" +
"ss=\"col-md-1 center\"><input type=\"checkbox\" data-id=\"chTeam\" /></td>\r\n      " +
"                              <td class=\"col-md-4 toggle-row-on-click\">");

#line 328 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                         Write(Language.Team);

#line default
#line hidden
WriteLiteral("</td>\r\n                                    <td><input class=\"form-control\" type=\"te" +
"xt\" data-id=\"txtTeam\" data-provide=\"typeahead\" data-source=\'[\"");

#line 329 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                 Write(string.Join("\",\"", distinctTeams));

#line default
#line hidden
WriteLiteral("\"]\' autocomplete=\"off\" /></td>\r\n                                </tr>\r\n");

#line 330 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral(@"
                            <tr data-id=""rowAccountLocked"">
                                <td class=""col-md-1 center"">
                                    <input type=""checkbox"" data-id=""chAccountLocked""/>
                                </td>
                                <td class=""col-md-4 toggle-row-on-click"">");

#line 335 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.AccountLocked);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"">
                                        <select class=""form-control"" data-id=""selAccountLocked"">
                                            <option class=""form-control"" value=""true"" selected=""selected"">");

#line 338 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                        Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option class=\"form-control\"" +
" value=\"false\">");

#line 339 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                       Write(Language.No);

#line default
#line hidden
WriteLiteral(@"</option>
                                        </select>
                                    </div>
                                </td>
                            </tr>
                            <tr>
                                <td class=""col-md-1 center"">
                                    <input type=""checkbox"" data-id=""chDetailedLogs"" />
                                </td>
                                <td class=""col-md-4 toggle-row-on-click"">");

#line 348 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.PermissionDetailedLogs);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"">
                                        <select class=""form-control"" data-id=""selDetailedLogs"">
                                            <option class=""form-control"" value=""true"" selected=""selected"">");

#line 351 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                        Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option class=\"form-control\"" +
" value=\"false\">");

#line 352 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                       Write(Language.No);

#line default
#line hidden
WriteLiteral(@"</option>
                                        </select>
                                    </div>
                                </td>
                            </tr>
                            <tr>
                                <td class=""col-md-1 center"">
                                    <input type=""checkbox"" data-id='chShowSplash' />
                                </td>
                                <td class=""col-md-4 toggle-row-on-click"">");

#line 361 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.ShowSplashScreen);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"">
                                        <select class=""form-control"" data-id=""selShowSplash"">
                                            <option class=""form-control"" value=""true"" selected=""selected"">");

#line 364 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                        Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option class=\"form-control\"" +
" value=\"false\">");

#line 365 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                       Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                        </select>\r\n                 " +
"                   </div>\r\n                                </td>\r\n                " +
"            </tr>\r\n");

#line 370 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                if (Model.AuthorisationRequestor.CanAdminister("UsersProfiles")) {
                                    var profiles = Model.Master.Profiles.Where(p => p.IsUserProfile == false).ToList();
                                    var restrictedProfileNames = UserControllerHelpers.GetRestrictedProfileNames.ForProfilesAndUsersAuthoriser(profiles, Model.UserAuthoriser);
                                    if (Model.AuthorisationRequestor.CanAdminister("Profiles") == false) 
                                    {
                                        profiles = profiles.Where((p) => !p.ProfileSettings.Any(
                                            (ps) => ps.Name.StartsWith("Administration_") && ps.Value)).ToList();
                                    }

#line default
#line hidden
WriteLiteral("                                <tr>\r\n                                    <td cla" +
"ss=\"col-md-1 center\"><input type=\"checkbox\" data-id=\'chProfile\' /></td>\r\n      " +
"                              <td class=\"col-md-4 toggle-row-on-click\">");

#line 379 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                        Write(Language.Profile);

#line default
#line hidden
WriteLiteral(@"</td>
                                    <td>
                                        <div class=""control-group"">
                                            <select class=""form-control"" data-id=""selProfile"">
                                                <option value=0 selected=""selected""></option>
");

#line 383 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                foreach (var s in profiles.OrderBy((p) => p.Name)) {

#line default
#line hidden
WriteLiteral("                                                    <option data-restricted=\"");

#line 384 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                     Write(restrictedProfileNames.Contains(s.Name));

#line default
#line hidden
WriteLiteral("\" value=\"");

#line 384 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                Write(s.ID);

#line default
#line hidden
WriteLiteral("\">");

#line 384 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                       Write(s.Name);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 385 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                }

#line default
#line hidden
WriteLiteral("                                            </select>\r\n                             " +
"               <p data-id=\"insufficientPrivilegesError\" class=\"error\" hidden>");

#line 387 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                 Write(Language.InsufficientPrivileges);

#line default
#line hidden
WriteLiteral(@"</p>
                                        </div>
                                    </td>
                                </tr>
");

#line 390 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                }

#line default
#line hidden
WriteLiteral("                            <tr>\r\n                                <td class=\"co" +
"l-md-1 center\">\r\n                                    <input type=\"checkbox\" da" +
"ta-id=\'chHome\'/>\r\n                                </td>\r\n                       " +
"         <td class=\"col-md-4 toggle-row-on-click\">");

#line 394 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                    Write(Language.Home);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"">
                                        <select class=""form-control"" data-id=""selHome"">
                                            <option value=""0"" selected=""selected"" data-id=""emptyOptionHome""></option>
                                            <!-- Populated by BulkUpdateDialog.js -->
                                        </select>
                                        <p data-id=""warningHome"" class=""home-warning-message"" hidden>
                                            <!-- Populated by BulkUpdateDialog.js -->
                                        </p>
                                    </div>
                                </td>
                            </tr>
                        </tbody>
                    </table>
                    <h4>");

#line 403 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.Licence);

#line default
#line hidden
WriteLiteral("</h4>\r\n                    <table class=\"table\" data-id=\"tbLicence\">\r\n               " +
"         <tbody>\r\n                            <tr>\r\n                            " +
"    <td class=\"col-md-1 center\"><input type=\"checkbox\" data-id=\"chDorlavexLicenc" +
"e\" /></td>\r\n                                <td class=\"col-md-4 toggle-row-on-" +
"click\">");

#line 405 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                   Write(Language.Licence);

#line default
#line hidden
WriteLiteral(@"</td>
                                <td>
                                    <div class=""control-group"" data-id=""cgDorlavexLicence"">
                                        <select class=""form-control"" data-id=""selDorlavexLicence"">
                                            <option value=""None""></option>
                                            <option value=""Full"">");

#line 408 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                           Write(Language.Full);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            <option value=\"Viewer\">");

#line 409 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                             Write(Language.Viewer);

#line default
#line hidden
WriteLiteral(@"</option>
                                        </select>
                                        <span class=""help-block"" data-id=""spanLicenceError"">");

#line 411 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                          Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                    </div>\r\n                                " +
"</td>\r\n                            </tr>\r\n");

#line 414 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            if (Model.IsCRMEnabled)
                            {

#line default
#line hidden
WriteLiteral(@"                                <tr>
                                    <td class=""col-md-1 center""><input type=""checkbox"" data-id=""chCRMLicence"" /></td>
                                    <td class=""col-md-4 toggle-row-on-click"">");

#line 417 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                         Write(Language.CRM);

#line default
#line hidden
WriteLiteral(@"</td>
                                    <td>
                                        <div class=""control-group"" data-id=""cgCRMLicence"">
                                            <select class=""form-control"" data-id=""selCRMLicence"">
                                                <option value=""false"">");

#line 420 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                 Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                <option value=\"true\">");

#line 421 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                Write(Language.Yes);

#line default
#line hidden
WriteLiteral(@"</option>
                                            </select>
                                            <span class=""help-block"" data-id=""spanCRMLicenceError"">");

#line 423 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                              Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                        </div>\r\n                        " +
"            </td>\r\n                                </tr>\r\n");

#line 426 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral("                            ");

#line 427 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                             if (Model.IsRebatesEnabled)
                            {

#line default
#line hidden
WriteLiteral(@"                                <tr>
                                    <td class=""col-md-1 center""><input type=""checkbox"" data-id=""chRebatesLicence"" /></td>
                                    <td class=""col-md-4 toggle-row-on-click"">");

#line 430 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                         Write(Language.Rebates);

#line default
#line hidden
WriteLiteral(@"</td>
                                    <td>
                                        <div class=""control-group"" data-id=""cgRebatesLicence"">
                                            <select class=""form-control"" data-id=""selRebatesLicence"">
                                                <option value=""false"">");

#line 433 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                 Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                <option value=\"true\">");

#line 434 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                Write(Language.Yes);

#line default
#line hidden
WriteLiteral(@"</option>
                                            </select>
                                            <span class=""help-block"" data-id=""spanRebatesLicenceError"">");

#line 436 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                              Write(Language.NotEnoughLicencesAvailable);

#line default
#line hidden
WriteLiteral("</span>\r\n                                        </div>\r\n                        " +
"            </td>\r\n                                </tr>\r\n");

#line 439 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                            }

#line default
#line hidden
WriteLiteral("                        </tbody>\r\n                    </table>\r\n");

#line 441 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    if (Model.AuthorisationRequestor.CanAdminister("Settings")) {

#line default
#line hidden
WriteLiteral("                        <h4>");

#line 442 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                       Write(Language.Settings);

#line default
#line hidden
WriteLiteral("</h4>\r\n");

#line 443 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                        /* Not ready for translation */

#line default
#line hidden
WriteLiteral("                        <table class=\"table\" data-id=\"tbSettings\">\r\n             " +
"               <tbody>\r\n                                <tr>\r\n                  " +
"                  <td class=\"col-md-1 center\"><input type=\"checkbox\" data-id=" +
"\"chChartRowLimit\" /></td>\r\n                                    <td class=\"col" +
"-md-4 toggle-row-on-click\">ChartRowLimit</td>\r\n                                  " +
"  <td><input class=\"form-control\" type=\"number\" data-id=\"txtChartRowLimit\" au" +
"tocomplete=\"off\" /></td>\r\n                                </tr>\r\n              " +
"                  <tr>\r\n                                    <td class=\"col-md-1 ce" +
"nter\"><input type=\"checkbox\" data-id=\"chDynamicLogoPath\" /></td>\r\n            " +
"                        <td class=\"col-md-4 toggle-row-on-click\">DynamicLogoPat" +
"h</td>\r\n                                    <td><input class=\"form-control\" typ" +
"e=\"text\" data-id=\"txtDynamicLogoPath\" autocomplete=\"off\" /></td>\r\n               " +
"                 </tr>\r\n                                <tr>\r\n                                    " +
"<td class=\"col-md-1 center\"><input type=\"checkbox\" data-id=\"chTranCount\" /></t" +
"d>\r\n                                    <td class=\"col-md-4 toggle-row-on-click" +
"\">TranCount</td>\r\n                                    <td><input class=\"form-co" +
"ntrol\" type=\"number\" data-id=\"txtTranCount\" autocomplete=\"off\" /></td>\r\n         " +
"                       </tr>\r\n                            </tbody>\r\n             " +
"           </table>\r\n");

#line 456 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                    }

#line default
#line hidden
WriteLiteral("                    <h4>");

#line 457 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.Folders);

#line default
#line hidden
WriteLiteral("</h4>\r\n                    <table class=\"table\" data-id=\"tbFolders\">\r\n                " +
"        <tbody>\r\n");

#line 459 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               foreach (var folder in Model.Master.Folders.OrderBy(f => f.Name))
                                {

#line default
#line hidden
WriteLiteral(@"                                <tr>
                                    <td class=""col-md-1 center""><input type=""checkbox"" data-folder-id=""");

#line 461 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                               Write(folder.ID);

#line default
#line hidden
WriteLiteral("\" /></td>\r\n                                    <td class=\"col-md-4 toggle-row-on-c" +
"lick\">");

#line 462 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                   Write(folder.Name);

#line default
#line hidden
WriteLiteral(@"</td>
                                    <td>
                                        <div class=""control-group"">
                                            <select class=""form-control"" data-folder-id=""");

#line 464 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                     Write(folder.ID);

#line default
#line hidden
WriteLiteral("\" data-folder-name=\"");

#line 464 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                               Write(folder.Name);

#line default
#line hidden
WriteLiteral("\">\r\n                                                <option class=\"form-control\" v" +
"alue=\"true\" selected=\"selected\">");

#line 465 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                           Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                <option class=\"form-co" +
"ntrol\" value=\"false\">");

#line 466 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                           Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            </select>\r\n                  " +
"                      </div>\r\n                                    </td>\r\n       " +
"                         </tr>\r\n");

#line 470 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                }

#line default
#line hidden
WriteLiteral("                        </tbody>\r\n                    </table>\r\n                  " +
"  <h4>");

#line 472 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.CustomActions);

#line default
#line hidden
WriteLiteral("</h4>\r\n                    <table class=\"table\" data-id=\"tbIntegrations\">\r\n         " +
"               <tbody>\r\n");

#line 474 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                               foreach (var export in Model.Master.Exports.OrderBy(e => e.Name))
                                {

#line default
#line hidden
WriteLiteral(@"                                <tr>
                                    <td class=""col-md-1 center""><input type=""checkbox"" data-integration-id=""");

#line 476 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                     Write(export.ID);

#line default
#line hidden
WriteLiteral("\" /></td>\r\n                                    <td class=\"col-md-4 toggle-row-on-cl" +
"ick\">");

#line 477 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                     Write(export.Name);

#line default
#line hidden
WriteLiteral(@"</td>
                                    <td>
                                        <div class=""control-group"">
                                            <select class=""form-control"" data-integration-id=""");

#line 479 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                        Write(export.ID);

#line default
#line hidden
WriteLiteral("\" data-integration-name=\"");

#line 479 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                  Write(export.Name);

#line default
#line hidden
WriteLiteral("\">\r\n                                                <option class=\"form-control\" v" +
"alue=\"true\" selected=\"selected\">");

#line 480 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                           Write(Language.Yes);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                <option class=\"form-co" +
"ntrol\" value=\"false\">");

#line 481 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                           Write(Language.No);

#line default
#line hidden
WriteLiteral("</option>\r\n                                            </select>\r\n                  " +
"                      </div>\r\n                                    </td>\r\n       " +
"                         </tr>\r\n");

#line 485 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                }

#line default
#line hidden
WriteLiteral("                        </tbody>\r\n                    </table>\r\n                </di" +
"v>\r\n");

#line 488 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                if (Model.AuthorisationRequestor.CanAdminister("UsersDatabaseAccess"))
                {

#line default
#line hidden
WriteLiteral("                    <div class=\"wizard-page\" data-wizard-page=\"cubes\">\r\n             " +
"           <h4>");

#line 490 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                           Write(Language.Databases);

#line default
#line hidden
WriteLiteral(@"</h4>
                        <table class=""table"" data-id=""tbCubes"">
                            <thead>
                                <tr>
                                    <th>");

#line 493 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.Name);

#line default
#line hidden
WriteLiteral("</th>\r\n                                    <th>");

#line 494 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.DisplayName);

#line default
#line hidden
WriteLiteral("</th>\r\n                                    <th>");

#line 495 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.DefaultPeriod);

#line default
#line hidden
WriteLiteral("</th>\r\n                                    <th>");

#line 496 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                   Write(Language.Restriction);

#line default
#line hidden
WriteLiteral(@"</th>
                                </tr>
                            </thead>
                            <tbody>
");

#line 499 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                foreach (var db in Model.Master.Databases)
                                {

#line default
#line hidden
WriteLiteral(@"                                    <tr>
                                        <td>");

#line 501 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                       Write(db.Name);

#line default
#line hidden
WriteLiteral("</td>\r\n                                        <td>");

#line 502 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                       Write(db.DisplayName);

#line default
#line hidden
WriteLiteral(@"</td>
                                        <td>
                                            <div class=""flex-cell"">
                                                <div>
                                                    <select class=""form-control"" data-cube-id-period=""");

#line 505 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                Write(db.ID);

#line default
#line hidden
WriteLiteral("\" data-cube-display-name=\"");

#line 505 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                          Write(db.DisplayName);

#line default
#line hidden
WriteLiteral(@""">
                                                        <option value="""" selected=""selected"">");

#line 506 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                         Write(Language.NoChange);

#line default
#line hidden
WriteLiteral("</option>\r\n                                                        <option value=\"0\">");

#line 507 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                    Write(Language.None_AccessWillBeRemoved_);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 508 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                        foreach (var dp in db.DefinedPeriods.Where(dp => dp.User == null).OrderBy(dp => dp.Name))
                                                        {

#line default
#line hidden
WriteLiteral("                                                            <option");

#line 509 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                 Write(Html.Raw(String.Format(" value=\"{0}\"", dp.ID)));

#line default
#line hidden
WriteLiteral(">");

#line 509 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                   Write(dp.Name);

#line default
#line hidden
WriteLiteral("</option>\r\n");

#line 510 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                        }

#line default
#line hidden
WriteLiteral(@"                                                    </select>
                                                </div>
                                            </div>
                                        </td>
                                        <td>
                                            <div class=""flex-cell"">
                                                <input type=""checkbox"" data-cube-id-restriction=""");

#line 517 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                              Write(db.ID);

#line default
#line hidden
WriteLiteral("\" data-cube-display-name=\"");

#line 517 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                        Write(db.DisplayName);

#line default
#line hidden
WriteLiteral("\" />\r\n                                                <div>\r\n                     " +
"                               <button class=\"btn btn-default\" data-cube-id-re" +
"striction=\"");

#line 519 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                            Write(db.ID);

#line default
#line hidden
WriteLiteral("\" data-cube-name=\"");

#line 519 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                               Write(db.Name);

#line default
#line hidden
WriteLiteral("\" data-cube-display-name=\"");

#line 519 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                                                                                                                                                     Write(db.DisplayName);

#line default
#line hidden
WriteLiteral("\">\r\n                                                        <i class=\"ico-lock ico14\"" +
"></i>\r\n                                                    </button>\r\n             " +
"                                   </div>\r\n                                        " +
"    </div>\r\n                                        </td>\r\n                     " +
"               </tr>\r\n");

#line 526 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                }

#line default
#line hidden
WriteLiteral("                            </tbody>\r\n                        </table>\r\n                  " +
"  </div>");

#line 528 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                }

#line default
#line hidden
WriteLiteral("                <div class=\"wizard-page\" data-wizard-page=\"confirmChanges\">\r\n     " +
"               <h4>");

#line 530 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                   Write(Language.ConfirmChanges);

#line default
#line hidden
WriteLiteral(@"</h4>
                    <table class=""table"" data-id=""tbChanges"">
                        <tbody>
                            <!-- Populated by bulkUpdate.js -->
                        </tbody>
                    </table>
                </div>
            </div>
            <div class=""modal-footer"">
                <button class=""btn btn-default"" data-id=""btnCancel"">");

#line 538 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                               Write(Language.Cancel);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-default\" data-id=\"btnBack\" ");

#line 539 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                             Write(Html.Disable());

#line default
#line hidden
WriteLiteral(">");

#line 539 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                          Write(Language.Back);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-default\" data-id=\"btnNext\">");

#line 540 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                              Write(Language.Next);

#line default
#line hidden
WriteLiteral("</button>\r\n                <button class=\"btn btn-primary\" data-id=\"btnFinish\" ");

#line 541 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                               Write(Html.Disable());

#line default
#line hidden
WriteLiteral(">");

#line 541 "..\..\Areas\Administration\Views\Home\UsersDialogs.cshtml"
                                                          Write(Language.Confirm);

#line default
#line hidden
WriteLiteral("</button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>");

        }
    }
}
#pragma warning restore 1591
