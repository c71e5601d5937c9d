/*
 * Decides whether a user is anonymous and whether a URL lies outside the listed demo, dev and
 * preview hosts. It also builds an identifier from the organisation and user IDs, and gathers role
 * and licence flags into a HeapPropertiesData. Each flag is stored as the lowercase string "true"
 * or "false".
 */
using Dorlavex.Constants;
using Dorlavex.Master.Models;
using Shared.Web.Infrastructure;
using System;
using Dorlavex.Identity;
using Dorlavex.SharedModels;

namespace Dorlavex.App.Heap
{
    public static class HeapUtils
    {
        /// <summary>
        /// Compared with EndsWith against the lowercased email; because of the leading @, an
        /// address at sub.vendor.example does not match.
        /// </summary>
        private static string DORLAVEX_EMAIL_DOMAIN = "@vendor.example";

        private static string DORLAVEX_PREVIEW_DOMAIN = "vendorpreview.example";
        private static string DORLAVEX_DEV_DOMAIN = "vendordev.example";
        private static string DORLAVEX_DEMO_DOMAIN = "/demo.vendor.example";
        private static string DORLAVEX_DEMO_AUS = "/demoaus.vendor.example";
        private static string DORLAVEX_DEMO_US = "/demousa.vendor.example";
        private static string DORLAVEX_DEMO_UK = "/demouks.vendor.example";
        private static string DORLAVEX_CLOUD_DEV = "vendorclouddev.example";

        private static string B_F_DEMO_DOMAIN = "/bfdemo.vendor.example";
        private static string F_S_DEMO_DOMAIN = "/fsdemo.vendor.example";

        public static bool IsAnonymousUser(User masterUser) => masterUser == null || string.IsNullOrWhiteSpace(masterUser.Username) || string.IsNullOrWhiteSpace(masterUser.Email);

        public static bool IsMonitoredUrl(string url) =>
            !string.IsNullOrWhiteSpace(url) &&
            !url.Contains(DORLAVEX_DEMO_DOMAIN) &&
            !url.Contains(DORLAVEX_DEV_DOMAIN) &&
            !url.Contains(DORLAVEX_PREVIEW_DOMAIN) &&
            !url.Contains(DORLAVEX_DEMO_US) &&
            !url.Contains(DORLAVEX_DEMO_UK) &&
            !url.Contains(DORLAVEX_DEMO_AUS) &&
            !url.Contains(DORLAVEX_CLOUD_DEV) &&
            !url.Contains(B_F_DEMO_DOMAIN) &&
            !url.Contains(F_S_DEMO_DOMAIN);

        public static string GetHeapIdentifier(User masterUser, IOrganisation org)
        {
            // The shared username dorlavex, in any casing, gets no identifier either.
            if (IsAnonymousUser(masterUser) || masterUser.Username.Equals("dorlavex", StringComparison.OrdinalIgnoreCase))
            {
                return null; //not signed in or not a real user
            }
            var userId = masterUser.ID;
            var orgId = org.ID;

            // Organisation 12 and user 345 give "12-345"; org must be non-null, since its ID is
            // read without a check.
            return $"{orgId}-{userId}";
        }

        public static HeapPropertiesData GetHeapProperties(IAppContext appContext, User masterUser, IOrganisation org, IAuthorisationRequestor authUser)
        {
            // IsAnonymousUser runs first, so Email is never null when it is lowercased here.
            var dorlavexEmployee = !IsAnonymousUser(masterUser) && masterUser.Email.ToLower().EndsWith(DORLAVEX_EMAIL_DOMAIN);

            var properties =  new HeapPropertiesData
            {
                DorlavexEmployee = dorlavexEmployee.ToString().ToLower()
            };

            var isSuperUser = authUser.IsSuperUser();
            properties.DorlavexSuperUser = isSuperUser.ToString().ToLower();
            properties.Organisation = org.ID.ToString().ToLower();
            // SubDomain and SpecialAccountId both take the subdomain text, or an empty string when
            // it is null.
            properties.SubDomain = (appContext.Subdomain?.ToString()) ?? "";
            properties.SpecialAccountId = (appContext.Subdomain?.ToString()) ?? "";

            var isPrivilegedUser = authUser.IsPrivilegedUser();
            properties.PrivilegedUser = isPrivilegedUser.ToString().ToLower();

            var isAdministrator = authUser.IsAdministrator();
            properties.AdminUser = isAdministrator.ToString().ToLower();

            //FS ADMIN
            var hasFsAdminProfile = authUser.HasProfileSetting("FinancialStatements_ManageCustomStatements");
            properties.FSAdminUser = hasFsAdminProfile.ToString().ToLower();

            //LICENCES
            var accessToRebates = appContext.IsRebatesAccessibleToCurrentUser();
            properties.LicenceRebates = accessToRebates.ToString().ToLower();

            var accessToFS = appContext.IsFinancialStatementsAccessibleToCurrentUser();
            properties.LicenceFs = accessToFS.ToString().ToLower();

            var accessToBNF = appContext.IsBusinessAndForecastingAccessibleToCurrentUser();
            properties.LicenceBnf = accessToBNF.ToString().ToLower();

            var accessToCrm = appContext.IsCRMAccessibleToCurrentUser();
            properties.LicenceCrm = accessToCrm.ToString().ToLower();

            // A null user reports "None"; a non-null anonymous user still reports its
            // DorlavexLicence.
            properties.LicenceType = masterUser is null ? "None" : masterUser.DorlavexLicence;

            return properties;
        }
    }
}
