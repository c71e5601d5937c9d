/*
 * Maps a master favourite into the Web API UserFavourite as seen by one user.
 * PopulateWebApiFromMaster first runs the general favourite mapping, then adds per-user fields
 * from the user's share record, subscriptions and profile. The WithAlert variants also call
 * PopulateAlertValues, which asks an AlertCacheManager for the alert's cached value and status and
 * refreshes the cache if required. Alert failures do not propagate; they become an error message
 * with default status and value.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.SharedModels;
using System.Collections.Generic;
using System.Linq;
using MasterModel = Dorlavex.Models.Master;
using WebApiModel = Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public static class UserFavouriteMapper
    {
        public static WebApiModel.UserFavourite MasterToWebApi(
            MasterModel.Favourite favourite, MasterModel.User user, MasterModel.DorlavexMaster master)
        {
            var output = new WebApiModel.UserFavourite();
            PopulateWebApiFromMaster(output, favourite, user, master);
            return output;
        }

        public static IEnumerable<WebApiModel.UserFavourite> MasterToWebApiMany(
            IEnumerable<MasterModel.Favourite> favourites, MasterModel.User user, MasterModel.DorlavexMaster master)
        {
            // Deferred: each enumeration of the result maps every favourite again.
            return favourites.ToList().Select(f => MasterToWebApi(f, user, master));
        }

        public static WebApiModel.UserFavourite MasterToWebApiWithAlert(
                MasterModel.Favourite favourite, MasterModel.User user, MasterModel.DorlavexMaster master,
                AppContext appContext, IAlertCacheContext alertCaches, IAuthorisationRequestor applicationUser)
        {
            var output = new WebApiModel.UserFavourite();
            PopulateWebApiFromMaster(output, favourite, user, master);
            PopulateAlertValues(output, favourite, master, appContext, alertCaches, applicationUser);
            return output;
        }

        public static IEnumerable<WebApiModel.UserFavourite> MasterToWebApiWithAlertMany(
            IEnumerable<MasterModel.Favourite> favourites, MasterModel.User user, MasterModel.DorlavexMaster master,
            AppContext appContext, IAlertCacheContext alertCaches, IAuthorisationRequestor applicationUser)
        {
            // Unlike MasterToWebApiMany, this is materialised with ToList, so every alert lookup
            // runs once, during this call.
            return favourites.Select(f =>
                    MasterToWebApiWithAlert(f, user, master, appContext, alertCaches, applicationUser))
                .ToList();
        }


        public static void PopulateAlertValues(WebApiModel.UserFavourite apiUserFavourite,
            MasterModel.Favourite favourite,
            MasterModel.DorlavexMaster master, AppContext appContext, IAlertCacheContext alertCaches, IAuthorisationRequestor applicationUser)
        {
            // All three start as null, so the defaults below fill whatever the try block did not
            // set.
            string value = null;
            string errorMessage = null;
            string status = null;
            try
            {
                var alertCacheManager = new AlertCacheManager(appContext, master, favourite, alertCaches, applicationUser);
                var cacheInfo = alertCacheManager.GetCachedAlertInfo(AlertCacheManager.CacheUpdateOptions.UPDATE_IF_REQUIRED);
                value = cacheInfo.Value;
                status = cacheInfo.Status;
            }
            catch (System.Exception ex)
            {
                // A blank exception message is replaced so the caller always sees some text.
                errorMessage = string.IsNullOrWhiteSpace(ex.Message)
                    ? "Unexpected exception caught"
                    : ex.Message;
            }

            // On failure this yields status "None", value "0" and the exception text. On success
            // the error message is "" and the cached status and value are used, each still
            // defaulted if null.
            apiUserFavourite.AlertStatus = status ?? "None";
            apiUserFavourite.AlertValue = value ?? "0";
            apiUserFavourite.ErrorMessage = errorMessage ?? "";
        }

        public static void PopulateWebApiFromMaster(WebApiModel.UserFavourite apiUserFavourite,
            MasterModel.Favourite favourite, MasterModel.User user, MasterModel.DorlavexMaster master)
        {
            // The general mapping runs first, so the user-specific fields below are written after
            // it and are not overwritten by it.
            FavouriteMapper.PopulateWebApiFromMaster(apiUserFavourite, favourite, master);

            // Map UserFavourite.
            var masterUserFavourite = user.UserFavourites.SingleOrDefault(uf => uf.FavouriteID == favourite.ID);
            // The favourite's database must be loaded, because its name and type are read without
            // a null check.
            var masterDatabase = favourite.Database;

            apiUserFavourite.DatabaseName = masterDatabase.DisplayName;
            apiUserFavourite.DatabaseType = masterDatabase.Type;
            apiUserFavourite.HasExternalLink = !string.IsNullOrWhiteSpace(favourite.ExternalID);
            apiUserFavourite.IsEditable = favourite.IsEditable(user);
            apiUserFavourite.IsFinancialModeQuery = favourite.QueryXml.View.IsFinance();
            // Without a user record the favourite counts as not new.
            apiUserFavourite.IsNew = masterUserFavourite?.IsNew ?? false;
            apiUserFavourite.IsSharable = favourite.CanBeManagedBy(user);
            // Shared means the user has a UserFavourite record for this favourite.
            apiUserFavourite.IsShared = masterUserFavourite != null;
            apiUserFavourite.SubscriptionID =
                user.Subscribes.FirstOrDefault(s => s.FavouriteID == favourite.ID)?.ID;
            apiUserFavourite.UnreadCommentCount =
                        user.Profile.Comments ? favourite.NumUnreadComments(user) :  0;
        }
    }
}
