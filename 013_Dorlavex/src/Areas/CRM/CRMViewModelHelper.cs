/*
 * Turns the CRM account and dashboard URLs held in system settings into URLs a view can use. Each
 * setting is wrapped in a Link. Values the Link does not report as internal are returned
 * unchanged, and internal ones go through an InternalLinkHelper built for the current user. That
 * helper is given lookup functions that turn a database name or title, a favourite name or a
 * dashboard name into an ID, taken from the records each repository returns for that user.
 */
using Dorlavex.Master;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.SharedModels;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Master.Settings.TypedValues;

namespace Dorlavex.Areas.CRM
{
    public static class CRMViewModelHelper
    {
        public static (string CrmAccountUrl, string CrmDashboardUrl) GetConfiguredUrlValues(
            MasterContext master, 
            IAuthorisationRequestor currentUser,
            IFavouriteContext favourites,
            ISystemSettingRepository systemSettings, 
            UrlHelper urlHelper
        ) {
            var helper = GetInternalLinkHelper(master, currentUser, favourites, urlHelper);
            var accountUrl = systemSettings.CRM_Account_Url;
            var dashboardUrl = systemSettings.CRM_Dashboard_Url;
            
            var accountUrlLink = new Link { Value = accountUrl };
            var dashboardUrlLink = new Link { Value = dashboardUrl };
            var crmAccountUrl = GetUrlValue(helper, accountUrlLink);
            var crmDashboardUrl = GetUrlValue(helper, dashboardUrlLink);
            return (crmAccountUrl, crmDashboardUrl);
        }
        
        /// <summary>
        /// The lambdas run when the helper invokes them, so each invocation queries its repository
        /// again. Single on a database name throws if that user has no database, or more than one
        /// database, with that name. Each First lookup throws when nothing matches.
        /// </summary>
        private static InternalLinkHelper GetInternalLinkHelper(MasterContext master, IAuthorisationRequestor currentUser, IFavouriteContext favourites, UrlHelper urlHelper)
        {
            var userID = currentUser.ID;

            return new InternalLinkHelper(urlHelper,
                dbName => master.DatabaseRepository.GetAllForUser_Mini(userID).Single(d => d.Name == dbName).ID,
                dbTitle => master.DatabaseRepository.GetAllForUser_Mini(userID).First(d => d.Title == dbTitle).ID,
                favouriteName => favourites.GetAllForUser(UserId.From(userID)).First(f => f.Name == favouriteName).ID,
                dashboardName => master.DashboardRepository.GetAllForUser(userID).First(d => d.Name == dashboardName).ID
            );
        }

        private static string GetUrlValue(InternalLinkHelper internalLinkHelper, Link link)
        {
            if (! link.IsInternal)
            {
                return link.Value;
            }

            return internalLinkHelper.GetInternalLinkUrl(link.Value);
        }
    }
}
