/*
 * Renders the administration Configuration page: a toolbar, one settings form split into
 * fieldsets, script and stylesheet bundles, and the LDAP test dialog. Three helpers write most
 * fields. numberSetting and textSetting read the global row (no database, no user) from
 * Model.Settings, booleanSetting reads Model[name] for its checked state, and booleanSetting adds
 * tooltip's icon when given texts. Some fields are written inline and read Model[name] or
 * Model.Settings directly. The Licence fieldset shows only when master.User.IsDorlavex is true,
 * and the CRM fieldset also shows when master.IsCRMEnabled is true. The form has no action or
 * submit button.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using System.Web.WebPages;
    using Dorlavex;
    using Dorlavex.Extensions;
    using Dorlavex.Models.Master;
    using Dorlavex.Services;
    using Shared.Extensions;
    using Shared.Security;
    using Shared.Web.Security;

    /// <summary>
    /// The Configuration page (Administration HomeController.Configuration, DorlavexMaster), made from its Razor source
    /// 049_ASP/src/Dorlavex.Master/Dorlavex.Administration/Areas/Administration/Views/Home/Configuration.cshtml: the
    /// general, dashboard, geocoding, health-check, licence, SSO, marketing, password-policy and CRM settings as its
    /// helpers write them, and the LDAP test dialog.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Administration/Views/Home/Configuration.cshtml")]
    public class _Page_Areas_Administration_Views_Home_Configuration_cshtml : System.Web.Mvc.WebViewPage<DorlavexMaster>
    {
/// <summary>
/// Builds the tooltip body as a string: each text becomes a left-aligned li, and the items are
/// wrapped in a ul with 20px left padding. For example, texts A and B give a ul holding two li
/// elements. The texts are joined as given, without encoding at this step.
/// </summary>
public System.Web.WebPages.HelperResult tooltip(string settingName, string[] tooltips) {
// A HelperResult runs this lambda only when the result is written, into the writer passed at that
// time, so Model is read during rendering of the field.
return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
string t="";
foreach (var tooltip in tooltips){
t=t+"<li style='text-align:left'>"+tooltip+"</li>";
}
t = "<ul style='padding-left:20px'>"+t+"</ul>";
WriteLiteralTo(__razor_helper_writer, "    <i \r\n        class=\"ico-help ico14\" \r\n        data-testid=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, " tooltip\"\r\n        data-toggle=\"tooltip\" \r\n        data-placement=\"right\" \r\n        data-html=\"true\"\r\n        title=\"\r\n        ");
// WriteTo HTML-encodes a plain string, so the list markup lands in the title attribute as
// entities. The browser decodes them back into the attribute's value, and the Bootstrap tooltip
// with data-html="true" renders that value as a list.
WriteTo(__razor_helper_writer, t);
WriteLiteralTo(__razor_helper_writer, "\r\n        \"\r\n        style=\"position:absolute; padding-left: 3px;\"></i>\r\n");
});
}

/// <summary>
/// Writes one checkbox column for a setting. Its checked state comes from Model[settingName],
/// isReadOnly disables it, and a non-empty tooltips array appends a help icon inside the label.
/// </summary>
public System.Web.WebPages.HelperResult booleanSetting(string label, string settingName, string helpText, bool isReadOnly = false, string[] tooltips = null) {
return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
    // SingleOrDefault throws InvalidOperationException when more than one global row has this
    // name.
    var setting = Model.Settings.SingleOrDefault(s => s.Name == settingName && s.DatabaseID == null && s.UserID == null);
    if (setting != null) { var value = setting.Value; }
WriteLiteralTo(__razor_helper_writer, "    <div class=\"col-sm-6 col-md-3\" ");
// The data-help value is written without quotes, e.g.
// data-help=Administration_Configuration_ExternalLinks, so the key must contain no spaces. A null
// helpText writes nothing.
WriteTo(__razor_helper_writer, helpText != null ? "data-help=" + helpText : "");
WriteLiteralTo(__razor_helper_writer, ">\r\n        <div class=\"checkbox\">\r\n            <label>\r\n");
                // bool.TryParse accepts "true" or "false" in any case, with surrounding spaces.
                // Null, empty, or text such as "1" or "yes" takes the else branch, which renders
                // the same checkbox without a checked attribute.
                if (bool.TryParse(Model[settingName], out var _))
                {
WriteLiteralTo(__razor_helper_writer, "                    <input type=\"checkbox\" name=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\" data-testid=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\"\r\n                           data-boolean=\"true\" ");
// A disabled checkbox cannot be toggled and is left out of a standard form submission.
WriteTo(__razor_helper_writer, isReadOnly ? "disabled" : "");
WriteLiteralTo(__razor_helper_writer, " ");
// This runs only after TryParse succeeded on the same value, so Parse does not throw, and ??
// "False" keeps null away from it. For example, "True" writes checked and "false" writes nothing.
WriteTo(__razor_helper_writer, bool.Parse(Model[settingName] ?? "False") ? "checked" : "");
WriteLiteralTo(__razor_helper_writer, " />");
WriteTo(__razor_helper_writer, label);
WriteLiteralTo(__razor_helper_writer, "\r\n");
                }
                else
                {
WriteLiteralTo(__razor_helper_writer, "                    <input type=\"checkbox\" name=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\" data-testid=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\"\r\n                           data-boolean=\"true\" ");
WriteTo(__razor_helper_writer, isReadOnly ? "disabled" : "");
WriteLiteralTo(__razor_helper_writer, " />");
WriteTo(__razor_helper_writer, label);
WriteLiteralTo(__razor_helper_writer, "\r\n");
                }
                // Both the null default and an empty array skip the icon. WriteTo passes the
                // HelperResult through unencoded because it is an IHtmlString.
                if (tooltips != null && tooltips.Length != 0)
                {
WriteTo(__razor_helper_writer, tooltip(settingName, tooltips));
                }
WriteLiteralTo(__razor_helper_writer, "            </label>\r\n        </div>\r\n    </div>\r\n");
});
}

/// <summary>
/// Writes one number input for a setting. The value comes from the global setting row, required
/// adds a CSS class, minValue sets the min attribute and errorMessage goes into data-msg-required.
/// </summary>
public System.Web.WebPages.HelperResult numberSetting(string label, string settingName, string helpText, bool required = false, bool isReadOnly=false, int? minValue=null, string errorMessage = null) {
return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
    var setting = Model.Settings.SingleOrDefault(s => s.Name == settingName && s.DatabaseID == null && s.UserID == null);
    // No global row means the input starts empty.
    var value = setting == null ? "" : setting.Value;
WriteLiteralTo(__razor_helper_writer, "    <div class=\"col-sm-6 col-md-3 form-group\" ");
// Here data-help sits on the column div, whereas textSetting puts it on the label.
WriteTo(__razor_helper_writer, helpText != null ? "data-help=" + helpText : "");
WriteLiteralTo(__razor_helper_writer, ">\r\n        <label class=\"control-label\">");
WriteTo(__razor_helper_writer, label);
WriteLiteralTo(__razor_helper_writer, "</label>\r\n        <input class=\"form-control ");
// Required is expressed as a class, not the HTML required attribute, so the browser's built-in
// validation does not block an empty field.
WriteTo(__razor_helper_writer, required ? "required" : "");
WriteLiteralTo(__razor_helper_writer, "\"\r\n               type=\"number\"\r\n               name=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\"\r\n               ");
// Unlike a disabled field, a readonly input still has its value included in a form submission; it
// just cannot be edited.
WriteTo(__razor_helper_writer, isReadOnly ? "readonly" : "");
WriteLiteralTo(__razor_helper_writer, "\r\n               value=\"");
WriteTo(__razor_helper_writer, value);
WriteLiteralTo(__razor_helper_writer, "\"\r\n               min=\"");
// For example, minValue 2 writes min="2", and null writes min="", which sets no lower bound.
WriteTo(__razor_helper_writer, minValue != null ? $"{minValue}" : "");
WriteLiteralTo(__razor_helper_writer, "\"\r\n               data-msg-required=\"");
WriteTo(__razor_helper_writer, errorMessage ?? "");
WriteLiteralTo(__razor_helper_writer, "\" />\r\n    </div>\r\n");
});
}

/// <summary>
/// Writes one text input in the same way as numberSetting, with length becoming maxlength (250 by
/// default).
/// </summary>
public System.Web.WebPages.HelperResult textSetting(string label, string settingName, string helpText, bool required = false, int length = 250, bool isReadOnly=false, string errorMessage=null) {
return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
    var setting = Model.Settings.SingleOrDefault(s => s.Name == settingName && s.DatabaseID == null && s.UserID == null);
    var value = setting == null ? "" : setting.Value;
WriteLiteralTo(__razor_helper_writer, "    <div class=\"col-sm-6 col-md-3 form-group\">\r\n        <label class=\"control-label\" ");
WriteTo(__razor_helper_writer, helpText != null ? "data-help=" + helpText : "");
WriteLiteralTo(__razor_helper_writer, ">");
WriteTo(__razor_helper_writer, label);
WriteLiteralTo(__razor_helper_writer, "</label>\r\n        <input class=\"form-control ");
WriteTo(__razor_helper_writer, required ? "required" : "");
WriteLiteralTo(__razor_helper_writer, "\"\r\n               type=\"text\"\r\n               name=\"");
WriteTo(__razor_helper_writer, settingName);
WriteLiteralTo(__razor_helper_writer, "\"\r\n               ");
WriteTo(__razor_helper_writer, isReadOnly ? "readonly" : "");
WriteLiteralTo(__razor_helper_writer, "\r\n               maxlength=\"");
// The int is written as its text, e.g. maxlength="250".
WriteTo(__razor_helper_writer, length);
WriteLiteralTo(__razor_helper_writer, "\"\r\n               value=\"");
// The stored value is HTML-encoded into the attribute, so quotes in it cannot end the attribute
// early.
WriteTo(__razor_helper_writer, value);
WriteLiteralTo(__razor_helper_writer, "\"\r\n               data-msg-required=\"");
WriteTo(__razor_helper_writer, errorMessage ?? "");
WriteLiteralTo(__razor_helper_writer, "\" />\r\n    </div>\r\n");
});
}

        public _Page_Areas_Administration_Views_Home_Configuration_cshtml()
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
 System.Security.Principal.WindowsIdentity.GetCurrent();
    ViewBag.Title = Dorlavex.MultiLingual.LanguageResources.Language.Configuration;
    ViewBag.Header = ViewBag.Title;
    ViewBag.PageClass = "tab-page";
    // master supplies the user flag, the user list and the CRM flag used below. Model supplies the
    // setting values.
    var master = DorlavexMaster.Instance();
    // Supplies the service provider's entity ID, metadata URL and ACS URL, which are shown
    // read-only in the SSO fieldset.
    var samlRolesManager = PerRequestSAMLRolesManager.GetOrCreate();
    // These cultures fill the DefaultLanguage list.
    var languages = LanguageHelper.GetSupportedCultures();

// The scripts and stylesheets sections hold only bundles; where they land in the page is up to the
// layout.
DefineSection("scripts", () => {
WriteLiteral("\r\n    ");
Write(Html.RenderScriptBundle("views-administration-home-configuration"));
WriteLiteral("\r\n");
});

DefineSection("stylesheets", () => {
WriteLiteral("\r\n    ");
Write(Html.RenderStylesheetBundle("administration-home-configuration"));
WriteLiteral("\r\n");
});

// The toolbar sits outside the form, so its buttons do not submit it. They carry only data-id
// hooks.
WriteLiteral("\r\n<div class=\"toolbar right\">\r\n    <button data-id=\"btnLdap\" class=\"btn btn-success\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.LDAP);
WriteLiteral("</button>\r\n    <button data-id=\"btnSmtp\" class=\"btn btn-success\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.SMTP);
WriteLiteral("</button>\r\n    <button data-id=\"btnSave\" data-testid=\"ConfigSaveBtn\" class=\"btn btn-primary\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Save);
WriteLiteral("</button>\r\n</div>\r\n\r\n<div class=\"tab-header\">\r\n    <ul id=\"tabs\" class=\"nav nav-tabs\">\r\n        <li class=\"active\"><a href=\"#Configuration\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Configuration);
// Every named input from here to the form's closing tag belongs to frm. Autocomplete is off, so
// browsers do not prefill these fields.
WriteLiteral("</a></li>\r\n    </ul>\r\n</div>\r\n\r\n<div class=\"tab-content dorlavex-tab-content no-select\">\r\n    <div class=\"tab-pane fade in active\" id=\"Configuration\">\r\n        <div class=\"container-fluid\">\r\n            <form id=\"frm\" autocomplete=\"off\">\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.General);
WriteLiteral("</legend>\r\n");
// Both fields are optional text fields with the default maxlength of 250.
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.AdministratorEmailAddress, "AdminEmailAddress", "Administration_Configuration_AdminEmailAddress"));
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.ApplicationURL, "ExternalURL", "Administration_Configuration_ExternalURL"));
WriteLiteral("                        <div class=\"col-sm-6 col-md-3 form-group\" data-help=\"Administration_Configuration_DefaultLanguage\">\r\n");
                                // This lookup matches by name only, unlike the helpers, which also
                                // require no database and no user. More than one row named
                                // DefaultLanguage makes SingleOrDefault throw.
                                var language = Model.Settings.SingleOrDefault(s => s.Name == "DefaultLanguage");
                                var value = language == null ? "" : language.Value;
WriteLiteral("                            <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.DefaultLanguage);
// The empty first option shows when no language is stored or the stored one matches no supported
// culture.
WriteLiteral("</label>\r\n                            <select class=\"form-control\" name=\"DefaultLanguage\" id=\"DefaultLanguage\">\r\n                                <option value=\"\"></option>\r\n");
                                foreach (var culture in languages)
                                {
WriteLiteral("                                    <option value=\"");
Write(culture.Name);
WriteLiteral("\" ");
// The comparison is exact and case-sensitive: a stored "de-DE" selects the de-DE option, while
// "de-de" selects none.
Write(value == culture.Name ? "selected" : "");
WriteLiteral(">");
// The option text pairs the native name with the code, e.g. "Deutsch (Deutschland) (de-DE)".
Write(culture.NativeName);
WriteLiteral(" (");
Write(culture.Name);
WriteLiteral(")</option>\r\n");
                                }
WriteLiteral("                            </select>\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Dashboards);
WriteLiteral("</legend>\r\n                        <div class=\"col-xs-12\">\r\n                            <div class=\"row\">\r\n");
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.TextWidgets_EnableHTMLContent, "TextWidgetsEnableHTML", "Administration_Configuration_EnableHTMLContent"));
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.ExternalLinks, "ExternalLinks", "Administration_Configuration_ExternalLinks"));
WriteLiteral("                            </div>\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Geocoding);
WriteLiteral("</legend>\r\n                        <div class=\"col-sm-12 col-md-6 form-group\" id=\"GoogleMapsGeocodingAPIKey\" data-help=\"Administration_Configuration_GoogleMapsGeocodingAPIKey\">\r\n                            <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.GoogleMapsGeocodingAPIKey);
// This field is written inline rather than through textSetting. It has a wider column, maxlength
// 100, and reads its value from Model[...] rather than the global row lookup.
WriteLiteral("</label>\r\n                            <input class=\"form-control\" type=\"text\" name=\"GoogleMapsGeocodingAPIKey\" maxlength=\"100\" value=\"");
Write(Model["GoogleMapsGeocodingAPIKey"]);
WriteLiteral("\" />\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.HealthCheck);
WriteLiteral("</legend>\r\n                        <div class=\"col-xs-12\">\r\n                            <div class=\"row\">\r\n");
// A null help key writes no data-help attribute.
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.SendHealthCheck, "SendHealthCheck", null));
WriteLiteral("                            </div>\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n");
                if (master.User.IsDorlavex)
                {
WriteLiteral("                    <div class=\"row\">\r\n                        <fieldset>\r\n                            <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Licence);
WriteLiteral("</legend>\r\n                            <div class=\"row\">\r\n");
// The positional arguments are required true, maxlength 250 and isReadOnly Cloudy.Is. LicenceName
// has no help key and no error message, so its data-msg-required is empty.
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.CompanyName, "LicenceName", null, true, 250, Cloudy.Is));
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.RegistrationKey, "LicenceKey", "Administration_Configuration_LicenceKey", true, 250, Cloudy.Is, Dorlavex.MultiLingual.LanguageResources.Language.REQUIRED_IF_SETTING_LICENCE));
WriteLiteral("                            </div>\r\n                            <div class=\"row\">\r\n");
// The positional arguments are required true, readonly when Cloudy.Is, no minimum, and the licence
// error message. The three counts after it are optional.
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.FullCount, "LicenceCount", "Administration_Configuration_LicenceCount", true, Cloudy.Is, null, Dorlavex.MultiLingual.LanguageResources.Language.REQUIRED_IF_SETTING_LICENCE));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.ViewerCount, "LicenceViewerCount", "Administration_Configuration_LicenceViewerCount", false, Cloudy.Is));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.CRMCount, "LicenceCRMCount", "Administration_Configuration_LicenceCRMCount", false, Cloudy.Is));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.RebatesCount, "LicenceRebatesCount", "Administration_Configuration_LicenceRebatesCount", false, Cloudy.Is));
// The fourth argument of booleanSetting is isReadOnly, so these checkboxes are disabled when
// Cloudy.Is is true.
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.FinancialStatements, "LicenceFinancialStatements", null, Cloudy.Is));
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.BudgetingAndForecasting, "LicenceBudgetingAndForecasting", null, Cloudy.Is));
WriteLiteral("                            </div>\r\n                        </fieldset>\r\n                    </div>\r\n");
                }
WriteLiteral("                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.SingleSignOnSSO);
WriteLiteral("</legend>\r\n                        <div class=\"col-xs-12\">\r\n                            <div class=\"row\">\r\n");
// The SAMLEnabled checkbox sits outside the samlSettingsSection block, while all other SSO fields
// are inside it.
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.EnableSAML, "SAMLEnabled", null));
WriteLiteral("                            </div>\r\n                        </div>\r\n                        <div data-id=\"samlSettingsSection\">\r\n                            <div class=\"col-xs-12\">\r\n                               <div class=\"row\">\r\n");
// isReadOnly is passed as false so the tooltips can be given. The three texts give an icon whose
// tooltip lists three items.
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.EnhancedSamlSecurity, "SAMLForced", null, false, new [] {
                                        Dorlavex.MultiLingual.LanguageResources.Language.SAMLUsersWillOnlyBeAbleToSignInUsingSAML,
                                        Dorlavex.MultiLingual.LanguageResources.Language.SAMLUserPasswordsWillNotBeResettable,
                                        Dorlavex.MultiLingual.LanguageResources.Language.SignInPageWillPromoteSamlLogin }));
WriteLiteral("                                </div>\r\n                                <h4>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.IdentityProviderIDP);
WriteLiteral("</h4>\r\n                                <p>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.ObtainThisInformationFromTheIdentityProvider);
WriteLiteral("</p>\r\n                                <div class=\"row\">\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\" id=\"SAML_IDPDisplayName\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Name);
// The identity provider fields read Model[...] directly, with maxlength 50 for the name and 150
// for the entity ID and URL.
WriteLiteral("</label>\r\n                                        <input class=\"form-control\" type=\"text\" name=\"SAML_IDPDisplayName\" maxlength=\"50\" value=\"");
Write(Model["SAML_IDPDisplayName"]);
WriteLiteral("\" />\r\n                                    </div>\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\" id=\"SAML_IDPEntityID\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.EntityID);
WriteLiteral("</label>\r\n                                        <input class=\"form-control\" type=\"text\" name=\"SAML_IDPEntityID\" maxlength=\"150\" value=\"");
Write(Model["SAML_IDPEntityID"]);
WriteLiteral("\" />\r\n                                    </div>\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\" id=\"SAML_IDPSingleSignOnServiceUrl\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.SingleSignOnServiceURL);
WriteLiteral("</label>\r\n                                        <input class=\"form-control\" type=\"text\" name=\"SAML_IDPSingleSignOnServiceUrl\" maxlength=\"150\" value=\"");
Write(Model["SAML_IDPSingleSignOnServiceUrl"]);
WriteLiteral("\" />\r\n                                    </div>\r\n                                </div>\r\n                                <div class=\"row\">\r\n                                    <div class=\"col-sm-12 col-md-6 form-group\" id=\"SAML_IDPX509Cert\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.X509Certificate);
// The certificate textarea has no maxlength, and Write HTML-encodes its stored text.
WriteLiteral("</label>\r\n                                        <textarea class=\"form-control\" rows=\"6\" name=\"SAML_IDPX509Cert\">");
Write(Model["SAML_IDPX509Cert"]);
WriteLiteral("</textarea>\r\n                                    </div>\r\n                                </div>\r\n                            </div>\r\n                            <div class=\"col-xs-12\">\r\n                                <h4>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.ServiceProviderSP);
WriteLiteral("</h4>\r\n                                <p>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.SupplyThisInformationToTheIdentityProvider);
WriteLiteral("</p>\r\n                                <div class=\"row\">\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.EntityID);
WriteLiteral("</label>\r\n                                        <div class=\"form-inline copyable-input\">\r\n                                            <input class=\"form-control\" type=\"text\" maxlength=\"50\" data-id=\"entityID\" value=\"");
// EntityID is not a string, hence ToString. These three service provider inputs are disabled and
// have no name attribute, so they carry no form data and serve only for reading and copying.
Write(samlRolesManager.ServiceProvider.EntityID.ToString());
// type="button" stops each copy button from submitting the form, which a button inside a form does
// by default.
WriteLiteral("\" disabled />\r\n                                            <button class=\"btn btn-default btn-ico\" type=\"button\" data-id=\"btnCopySpEntityID\"><i class=\"ico-clone\"></i></button>\r\n                                        </div>\r\n                                    </div>\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Metadata);
WriteLiteral("</label>\r\n                                        <div class=\"form-inline copyable-input\">\r\n                                            <input class=\"form-control\" type=\"text\" maxlength=\"50\" data-id=\"metadataUrl\" value=\"");
Write(samlRolesManager.ServiceProvider.MetadataUrl);
WriteLiteral("\" disabled />\r\n                                            <button class=\"btn btn-default btn-ico\" type=\"button\" data-id=\"btnCopySpMetadataUrl\"><i class=\"ico-clone\"></i></button>\r\n                                        </div>\r\n                                    </div>\r\n                                    <div class=\"col-sm-6 col-md-3 form-group\">\r\n                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.ACSURL);
WriteLiteral("</label>\r\n                                        <div class=\"form-inline copyable-input\">\r\n                                            <input class=\"form-control\" type=\"text\" maxlength=\"150\" data-id=\"acsUrl\" value=\"");
Write(samlRolesManager.ServiceProvider.AcsUrl);
WriteLiteral("\" disabled />\r\n                                            <button class=\"btn btn-default btn-ico\" type=\"button\" data-id=\"btnCopySpAcsUrl\"><i class=\"ico-clone\"></i></button>\r\n                                        </div>\r\n                                    </div>\r\n                                </div>\r\n                            </div>\r\n                            <div class=\"col-xs-12\">\r\n                                <h4>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.UserDetailsSync);
WriteLiteral("</h4>\r\n                                <div class=\"row\">\r\n");
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.UpdateUserAccountWithDetailsFromIdentityProviderOnUserSignIn, "SyncSSOUsersEnabled", null));
WriteLiteral("                                </div>\r\n                            </div>\r\n                            <div class=\"col-xs-12\">\r\n                                <h4>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.UserAccountCreation);
WriteLiteral("</h4>\r\n                                <div class=\"row\">\r\n");
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.AutomaticallyCreateUserAccountIfNoneExists, "JITUsersEnabled", null));
WriteLiteral("                                    <div class=\"col-sm-6 col-md-3 form-group\">\r\n");
                                            // userTemplates is a deferred query: Count() runs it
                                            // once, and the foreach below runs it again.
                                            var userTemplates = master.Users.Where(u => u.IsTemplate);
                                            var userTemplate = Model.Settings.SingleOrDefault(s => s.Name == "DefaultUserTemplate" && s.DatabaseID == null && s.UserID == null);
                                            // count is a bool that is true when at least one
                                            // template user exists.
                                            var count = userTemplates.Count() > 0;
                                            var templateValue = userTemplate == null ? "" : userTemplate.Value;
WriteLiteral("                                        <label class=\"control-label\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Template);
WriteLiteral("</label>\r\n                                        <select class=\"form-control\" name=\"");
Write("DefaultUserTemplate");
WriteLiteral("\" ");
// With no templates, the select is disabled and its only option shows the NoUserTemplatesAvailable
// text.
Write(count ? "" : "disabled");
WriteLiteral(">\r\n                                            <option value=\"\">");
Write(count ? "" : Dorlavex.MultiLingual.LanguageResources.Language.NoUserTemplatesAvailable);
WriteLiteral("</option>\r\n");
                                            foreach (var user in userTemplates)
                                            {
                                                // The option value is Username.From(...).Value and
                                                // the shown text is the trimmed raw username. The
                                                // selection compares the stored setting against the
                                                // value, not the text.
                                                var username = Dorlavex.Master.Values.Username.From(user.Username).Value;
WriteLiteral("                                                <option value=\"");
Write(username);
WriteLiteral("\" ");
Write(templateValue == username ? "selected" : "");
WriteLiteral(">");
Write(user.Username.Trim());
WriteLiteral("</option>\r\n");
                                            }
WriteLiteral("                                        </select>\r\n                                    </div>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Marketing);
WriteLiteral("</legend>\r\n");
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.MarketingPanelImageURL, "MarketingPanelImageURL", "Administration_Configuration_MarketingPanelImageURL"));
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.MarketingPanelTargetURL, "MarketingPanelTargetURL", "Administration_Configuration_MarketingPanelTargetURL"));
WriteLiteral("                    </fieldset>\r\n                </div>\r\n                <div class=\"row\">\r\n                    <fieldset>\r\n                        <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.PasswordPolicy);
WriteLiteral("</legend>\r\n                        <div class=\"col-xs-12\">\r\n                            <div class=\"row\">\r\n");
// The expiry field is optional and has no minimum.
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.AutomaticExpiryDays, "PasswordAutomaticExpiry", null));
// With the named arguments, the field gets the required class and min="2".
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.FailedLoginAttempts, "AllowedFailedLoginAttempts", null, required: true, minValue: 2));
WriteLiteral("                                <div style=\"margin-top:20px\"> <!-- Is this Jank? Yes. Is this the first page to move to react? Yes. -->\r\n");
// The wrapping div only adds a top margin around this checkbox's column.
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.PasswordCannotBeUserName, "PasswordCannotBeUserName", null));
WriteLiteral("                                </div>\r\n                            </div>\r\n                            <div class=\"row\">\r\n");
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.MinimumLength, "PasswordMinimumLength", null));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.MinimumNumberOfUpperCaseLetters, "PasswordMinimumNumberOfUpperCaseLetters", null));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.MinimumNumberOfNumbers, "PasswordMinimumNumberOfNumbers", null));
Write(numberSetting(Dorlavex.MultiLingual.LanguageResources.Language.MinimumNumberOfSpecialCharacters, "PasswordMinimumNumberOfSpecialCharacters", null));
WriteLiteral("                            </div>\r\n                            <div class=\"row\">\r\n");
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.DisableRememberMeOnSignInPage, "DisableRememberMe", "Administration_Configuration_DisableRememberMeOnSignIn"));
Write(booleanSetting(Dorlavex.MultiLingual.LanguageResources.Language.PreventUsersFromChangingPassword, "PasswordChangePrevention", "Administration_Configuration_PreventUsersFromChangingPassword"));
WriteLiteral("                            </div>\r\n                        </div>\r\n                    </fieldset>\r\n                </div>\r\n");
                // The CRM fieldset shows for a user with IsDorlavex set, or for anyone when CRM is
                // enabled on master.
                if (master.User.IsDorlavex || master.IsCRMEnabled)
                {
WriteLiteral("                    <div class=\"row\">\r\n                        <fieldset>\r\n                            <legend>");
Write(Dorlavex.MultiLingual.LanguageResources.Language.CRM);
WriteLiteral("</legend>\r\n                            <div class=\"col-xs-12\">\r\n                                <div class=\"row\">\r\n");
// The colon in these setting names goes verbatim into the name attributes.
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.QueryURL, "DorlavexCRM:AccountURL", "Administration_Configuration_DorlavexCRM_AccountURL"));
Write(textSetting(Dorlavex.MultiLingual.LanguageResources.Language.DashboardURL, "DorlavexCRM:DashboardURL", "Administration_Configuration_DorlavexCRM_DashboardURL"));
WriteLiteral("                                </div>\r\n                            </div>\r\n                        </fieldset>\r\n                    </div> \r\n");
                }
WriteLiteral("            </form>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");

// Bootstrap keeps this modal hidden until it is opened. Its alert and description divs start
// empty, and its close button is found by id rather than data-id.
DefineSection("dialogs", () => {
WriteLiteral("\r\n    <div id=\"dgLDAPTest\" class=\"modal dorlavex-dialog\">\r\n        <div class=\"modal-dialog\">\r\n            <div class=\"modal-content\">\r\n                <div class=\"modal-header\">\r\n                    <h4 class=\"modal-title\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.LDAP);
WriteLiteral(" ");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Test);
WriteLiteral("</h4>\r\n                </div>\r\n                <div class=\"modal-body large\">\r\n                    <div id=\"alert\"></div>\r\n                    <div id=\"description\"></div> \r\n                </div>\r\n                <div class=\"modal-footer\">\r\n                    <button class=\"btn btn-default\" id=\"btnCancel\">");
Write(Dorlavex.MultiLingual.LanguageResources.Language.Close);
WriteLiteral("</button>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n");
});
        }
    }
}
#pragma warning restore 1591
