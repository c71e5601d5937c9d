/*
 * Renders the settings page: one form posts the user's details, language, time zone, splash and
 * notification choices back to Home/Settings, and a second, separate form posts to
 * Security/ChangePassword. Every input goes through WriteField, which wraps it in a labelled
 * paragraph; only Name and Email pass the SSO note. ViewBag switches are dynamic and may be
 * absent, so each is read with ?? false and a missing switch counts as off.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using Dorlavex.MultiLingual.LanguageResources;
    using Shared.Extensions;

    /// <summary>
    /// The user's own settings (HomeController.Settings): details, language, time zone and the notifications the
    /// ViewBag switches allow, posted back to Home/Settings; the change-password form (Security/ChangePassword) when
    /// the user may change their password. With SSO user sync on, the details say the identity provider may overwrite them.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Home/Settings.cshtml")]
    public class _Page_Views_Home_Settings_cshtml : System.Web.Mvc.WebViewPage<Dorlavex.Controllers.HomeController.SettingsModel>
    {
        public _Page_Views_Home_Settings_cshtml()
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
    ViewBag.Title = Language.Settings;
    // Without ?? false, a missing key would give null, which cannot be converted to bool at run
    // time.
    bool showSSOSyncWarnings = ViewBag.ShowSSOSyncWarnings ?? false;
    // Null when no warning is due, which WriteField takes as no note; otherwise the provider's
    // display name is filled into the resource text.
    string ssoWarning = showSSOSyncWarnings ? string.Format(Language.MightBeOverwrittenBySSO_, ViewBag.IDPDisplayName) : null;

WriteLiteral("<h1>");
Write(Language.Settings);
WriteLiteral("</h1>\r\n<form id=\"settings\" method=\"post\" action=\"");
Write(Url.Action("Settings", "Home"));
WriteLiteral("\">\r\n    <p><label>");
Write(Language.Username);
WriteLiteral("</label> ");
Write(Model.Username);
WriteLiteral("</p>\r\n");
            WriteField(Language.Name, Html.TextBox("Name", Model.Name), ssoWarning);
            // Email is looked up by name through GetValueOrDefault rather than a typed property;
            // type email lets the browser check the format before posting.
            WriteField(Language.GetValueOrDefault("Email"), Html.TextBox("Email", Model.Email, new { type = "email" }), ssoWarning);
            WriteField(Language.Phone, Html.TextBox("Phone", Model.Phone), null);
            WriteField(Language.Mobile, Html.TextBox("Mobile", Model.Mobile), null);

WriteLiteral("    <p><label for=\"Language\">");
Write(Language.Language_);
WriteLiteral("</label> <select id=\"Language\" name=\"Language\">\r\n");
            // One option per supported culture, with the culture name as the posted value and its
            // native name as the visible text.
            foreach (var culture in LanguageHelper.GetSupportedCultures())
            {
WriteLiteral("        <option value=\"");
Write(culture.Name);
WriteLiteral("\"");
                // Case is ignored, so a stored "en-gb" still selects "en-GB"; if no culture
                // matches, no option is marked and the browser shows the first one.
                if (string.Equals(culture.Name, Model.Language, StringComparison.OrdinalIgnoreCase))
                {
WriteLiteral(" selected=\"selected\"");
                }
WriteLiteral(">");
Write(culture.NativeName);
WriteLiteral("</option>\r\n");
            }
WriteLiteral("    </select></p>\r\n");

            WriteField(Language.Timezone, Html.TextBox("Timezone", Model.Timezone), null);
            // Html.CheckBox also writes a hidden false input, so an unchecked box still posts
            // ShowSplash=false.
            WriteField(Language.ShowSplashScreen, Html.CheckBox("ShowSplash", Model.ShowSplash), null);

            if (ViewBag.CanReceiveBuildAlerts ?? false)
            {
                WriteField(Language.NotifyBuildFailures, Html.CheckBox("NotifyBuildFailures", Model.NotifyBuildFailures), null);
            }
            if (ViewBag.CanReceiveSyncAlerts ?? false)
            {
                WriteField(Language.NotifySyncFailures, Html.CheckBox("NotifySyncFailures", Model.NotifySyncFailures), null);
            }
            if (ViewBag.IsCRMUser ?? false)
            {
                WriteField(Language.GetValueOrDefault("EmailNotifications"), Html.CheckBox("CRMEmailNotifications", Model.CRMEmailNotifications), null);
                // A null time gives an empty box; otherwise the backslash escapes the colon for
                // TimeSpan formatting, so 7:30 becomes 07:30, the form a time input expects.
                WriteField(Language.MyAgendaAt, Html.TextBox("CRMEmailMyAgenda", Model.CRMEmailMyAgenda?.ToString(@"hh\:mm"), new { type = "time" }), null);
            }
            // Warns only when email notifications are possible but no application URL is set.
            if ((ViewBag.CanReceiveEmailNotifications ?? false) && !(ViewBag.HasApplicationUrl ?? false))
            {
WriteLiteral("    <p class=\"warning\">");
Write(Language.ApplicationURLIsNotConfigured);
WriteLiteral("</p>\r\n");
            }

WriteLiteral("    <button type=\"submit\">");
Write(Language.Save);
WriteLiteral("</button>\r\n</form>\r\n");

            if (ViewBag.CanChangePassword ?? false)
            {
WriteLiteral("<form id=\"changePassword\" method=\"post\" action=\"");
Write(Url.Action("ChangePassword", "Security"));
WriteLiteral("\">\r\n    <h2>");
Write(Language.ChangePassword);
WriteLiteral("</h2>\r\n");
                WriteField(Language.CurrentPassword, Html.Password("CurrentPassword"), null);
                WriteField(Language.NewPassword, Html.Password("NewPassword"), null);
                WriteField(Language.ConfirmPassword, Html.Password("ConfirmPassword"), null);
WriteLiteral("    <button type=\"submit\">");
Write(Language.ChangePassword);
WriteLiteral("</button>\r\n</form>\r\n");
            }
        }

        /// <summary>A labelled input, with the identity-provider note under it when there is one.</summary>
        private void WriteField(string label, IHtmlString input, string note)
        {
WriteLiteral("    <p><label>");
Write(label);
WriteLiteral(" ");
// An IHtmlString is written unencoded, so the helper's markup survives, while the plain label text
// is HTML-encoded.
Write(input);
WriteLiteral("</label>");
            // A null note writes nothing extra; an empty string would still write an empty small
            // element.
            if (note != null)
            {
WriteLiteral(" <small>");
Write(note);
WriteLiteral("</small>");
            }
WriteLiteral("</p>\r\n");
        }
    }
}
#pragma warning restore 1591
