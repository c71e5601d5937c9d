/*
 * Emits UserPilot tracking markup only when the app runs on the hosted service and a real user is
 * signed in; otherwise it writes just a line break. It gathers the user's identity, profile,
 * licence settings and organisation from the current AppContext. It then writes three
 * nonce-bearing scripts in a set order: the token settings, the SDK, and the identify call with
 * those values.
 */
#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using Dorlavex;
    using Shared.Web.Extensions;

    /// <summary>
    /// Made from its Razor source, 046_ASP/src/Empathy.Web/Views/Shared/_UserPilot.cshtml (StandardView2 renders it):
    /// on the hosted service, for a signed-in user, the UserPilot settings script, its SDK and the identify call with
    /// the user's, organisation's, licences' and feature flag's details.
    /// </summary>
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Shared/_UserPilot.cshtml")]
    public class _Page_Views_Shared__UserPilot_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Shared__UserPilot_cshtml()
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
    // new DateTimeOffset takes a zero offset for a UTC value and the local offset otherwise, so a
    // UTC time ten seconds after the Unix epoch yields 10.
    long GetUnixTimestamp(DateTime dateTime)
    {
        var dateTimeOffset = new DateTimeOffset(dateTime);
        return dateTimeOffset.ToUnixTimeSeconds();
    }

    var appContext = Dorlavex.AppContext.GetOrCreateFromCurrentHttpContext();

    bool SendInfoToUserPilot()
    {
        // The null check runs before ID is read, and an ID of 0 counts as no user.
        return appContext.IsOnCloud && appContext.Master.User != null && appContext.Master.User.ID != 0;
    }

WriteLiteral("\r\n");
if (SendInfoToUserPilot())
{
    var UserPilotToken = appContext.UserPilotToken;
    var subdomain = appContext.Subdomain;
    var organisation = Dorlavex.Models.Master.Cloudy.GetOrganisation((string)subdomain, true);
    // The identity joins subdomain and user ID, so subdomain demo with user 42 gives demo_42,
    // keeping IDs apart across organisations.
    var id = (string)subdomain + "_" + appContext.Master.User.ID;
    var name = appContext.Master.User.Name;
    var email = appContext.Master.User.Email;
    var licenceType = appContext.Master.User.DorlavexLicence;
    var profile = appContext.Master.Profiles.FindEntityById(appContext.Master.User.ProfileID);
    string profileName = "";

    if (profile != null)
    {
        // Stays empty when ProfileID matches no profile; a per-user profile reports User Specific
        // rather than its own name.
        profileName = profile.IsUserProfile ? "User Specific" : profile.Name;
    }

    var licenceSettingContext = appContext.Master.LicenceSettings;
    var licenceBudgetingAndForecasting = licenceSettingContext.Licence_Budgeting_And_Forecasting;
    var licenceFinancialStatements = licenceSettingContext.Licence_Financial_Statements;
    var rebatesEnabled = appContext.IsRebatesEnabledForUser;
    var crmEnabled = licenceSettingContext.IsCRMEnabled;
    var featureFlag_FinancialStatements = appContext.Settings.IsFinancialStatementsEnabled;
    var partnerId = organisation.PartnerUUID;
    var companyName = organisation.Name;
    // With no CreatedOn the value is null, Write outputs nothing, and created_at becomes an empty
    // string.
    var companyUnixCreatedAt = organisation.CreatedOn.HasValue
        ? GetUnixTimestamp(organisation.CreatedOn.Value).ToString()
        : null;

// Settings are assigned before the SDK script so they exist when it loads, and identify sits in a
// later script so userpilot is defined by the time it runs.
WriteLiteral("\r\n        <script nonce=\"");
Write(HttpContext.Current.GetNonce());
WriteLiteral("\">\r\n                window.userpilotSettings = { token: \"");
Write(UserPilotToken);
WriteLiteral("\" };\r\n        </script>\r\n        <script nonce=\"");
Write(HttpContext.Current.GetNonce());
WriteLiteral("\" src=\"https://js.userpilot.io/sdk/latest.js\"></script>\r\n        <script nonce=\"");
Write(HttpContext.Current.GetNonce());
WriteLiteral("\">\r\n            userpilot.identify(\r\n                \"");
Write(id);
WriteLiteral("\",\r\n                {\r\n                    name: \"");
Write(name);
WriteLiteral("\",\r\n                    email: \"");
Write(email);
WriteLiteral("\",\r\n                    subdomain: \"");
Write(subdomain);
WriteLiteral("\",\r\n                    partnerUUID: \"");
Write(partnerId);
WriteLiteral("\",\r\n                    licence_budgetingAndForecasting: \"");
Write(licenceBudgetingAndForecasting);
WriteLiteral("\",\r\n                    licence_financialStatements: \"");
Write(licenceFinancialStatements);
WriteLiteral("\",\r\n                    licence_rebates: \"");
// Booleans are written with ToString inside quotes, so an enabled rebates licence is sent as the
// string True.
Write(rebatesEnabled);
WriteLiteral("\",\r\n                    licence_crm: \"");
Write(crmEnabled);
WriteLiteral("\",\r\n                    featureFlag_FinancialStatements: \"");
Write(featureFlag_FinancialStatements);
WriteLiteral("\",\r\n                    licence_type: \"");
Write(licenceType);
WriteLiteral("\",\r\n                    profile_name: \"");
Write(profileName);
WriteLiteral("\",\r\n                    company: {\r\n                        id: \"");
Write(subdomain);
WriteLiteral("\",\r\n                        name: \"");
Write(companyName);
WriteLiteral("\",\r\n                        partnerId: \"");
Write(partnerId);
WriteLiteral("\",\r\n                        created_at: \"");
Write(companyUnixCreatedAt);
WriteLiteral("\"\r\n                    }\r\n                }\r\n            );\r\n        </script>\r\n");
}
        }
    }
}
#pragma warning restore 1591
