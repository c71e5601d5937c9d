/*
 * Sends one subscription email, for either a favourite query or a dashboard, and records the
 * outcome in Result. Send resets Result and refuses to run without SMTP. It then checks whether an
 * alert favourite's status warrants sending, points the master context at the subscriber and
 * dispatches by entity type. Failures inside the try are caught and stored on Result rather than
 * thrown. FailureType is set by the step that failed, or becomes Other. The favourite path updates
 * and runs the query under the user's culture, may skip on the result, then builds and sends the
 * message; the dashboard path only checks access and sends.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Diagnostics;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.QueryUpdating;
using Dorlavex.Models.QueryExecution.Validation;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.Branding;
using Dorlavex.App;
using Dorlavex.Loggers;
using Shared;
using Shared.Email;

namespace Dorlavex.Models.Subscriptions
{
    public class SubscriptionSender : ISubscriptionSender
    {
        private readonly IStaticAssetsProvider _staticAssetsProvider;

        public SubscriptionSender(AppContext appContext, DorlavexMaster master, EntityConnectionStringBuilder entityConnectionString, IAlertCacheContext alertCaches, ISubscribeContext subscribes, ISystemSettingRepository systemSettingsRepository, IAuthorisationRequestor applicationUser, IBrandProvider brandProvider, IStaticAssetsProvider staticAssetsProvider)
        {
            AppContext = appContext;
            Master = master;
            EntityConnectionString = entityConnectionString;
            AlertCaches = alertCaches;
            Subscribes = subscribes;
            SystemSettingsRepository = systemSettingsRepository;
            ApplicationUser = applicationUser;
            BrandProvider = brandProvider;
            this._staticAssetsProvider = staticAssetsProvider;
        }

        /// <summary>
        /// Replaced at the start of every Send, so it holds only the latest call's outcome. The
        /// decorators read it after Send returns.
        /// </summary>
        public SubscriptionSendResult Result { get; private set; }
        private AppContext AppContext { get; }
        /// <summary>
        /// Set as a side effect of GetDatabaseMetadata.
        /// </summary>
        private DatabaseMetadata DatabaseMetadata { get; set; }
        private EntityConnectionStringBuilder EntityConnectionString { get; }
        private IAlertCacheContext AlertCaches { get; }
        private ISubscribeContext Subscribes { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IAuthorisationRequestor ApplicationUser { get; }
        private IBrandProvider BrandProvider { get; }
        private DorlavexMaster Master { get; }
        /// <summary>
        /// Set by Send and read by SendFavourite and SendDashboard for the current call.
        /// </summary>
        private ISubscription Subscription { get; set; }

        public void Send(ISubscription subscription, bool isTest)
        {
            // A new result each call, so nothing from an earlier send carries over.
            Result = new SubscriptionSendResult();

            // Unlike failures inside the try, this one is thrown to the caller. The decorators'
            // logging and scheduling after Decorated.Send therefore do not run for it. FailureType
            // is set first so Result still shows the cause.
            if (!SystemSettingsRepository.IsSMTPConfigured)
            {
                Result.FailureType = SubscriptionFailureType.SmtpNotConfigured;
                throw new Exception("SMTP is not available.");
            }

            Subscription = subscription;

            var stopwatch = Stopwatch.StartNew();
            try
            {
                Result.TotalTime = stopwatch.Elapsed;

                // Test sends always pass this gate. Other sends can stop here for an alert
                // favourite; that is recorded as a skip, not a failure.
                if (!ShouldSend(subscription, isTest))
                {
                    Result.SkippedSend = true;
                    return;
                }

                // From here the master context acts as the subscriber, so the access checks below
                // use that user's favourites and dashboards.
                Master.User = Subscription.User;

                var subscriptionEntityType = SubscriptionHelper.GetSubscriptionEntityType(subscription);
                switch (subscriptionEntityType)
                {
                    case SubscriptionHelper.SubscriptionEntityType.Favourite:
                        SendFavourite(isTest);
                        break;
                    case SubscriptionHelper.SubscriptionEntityType.Dashboard:
                        SendDashboard(isTest);
                        break;
                    default:
                        // An unknown entity type falls to the catch like any other failure.
                        throw new Exception($"The subscription type cannot be handled: {subscriptionEntityType}.");
                }
            }
            catch (Exception exception)
            {
                Result.Exception = exception;
                // Keeps a type set by an earlier step, such as QueryFailed from SendFavourite.
                // Only a still-unclassified failure becomes Other.
                Result.FailureType = Result.FailureType == SubscriptionFailureType.None ? SubscriptionFailureType.Other : Result.FailureType;
            }

            // Taken after the catch, so failed sends also report elapsed time. Skipped sends
            // return inside the try and keep the value taken when the try began.
            Result.TotalTime = stopwatch.Elapsed;
        }

        /// <summary>
        /// Updates the favourite's query against current metadata, checks the user may see it, runs
        /// it with the system timeout, then builds and sends the email. Each classified step sets
        /// its FailureType before rethrowing so Send can record it.
        /// </summary>
        private void SendFavourite(bool isTest)
        {
            var query = Subscription.Favourite.QueryXml;
            var database = Subscription.Favourite.Database;
            // Single throws if the user has no entry, or more than one, for the favourite's
            // database. Send's catch records that like any unclassified failure.
            var userDatabase = Subscription.User.UserDatabases.Single(udb => udb.DatabaseID == database.ID);
            var databaseMetadata = GetDatabaseMetadata(database.Name);
            var userDatabaseMetaData = AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);

            new QueryUpdater(AppContext.Master, databaseMetadata, database.ID)
                .UpdateQuery(query, Subscription.Favourite.ModifiedOn);

            // Checked against Master.User, which Send set to the subscriber. A favourite the user
            // can no longer see stops the send with its own failure type.
            if (!Master.User.AllFavourites.Any(f => f.ID == Subscription.FavouriteID))
            {
                Result.FailureType = SubscriptionFailureType.UserDoesNotHaveAccessToFavourite;
                throw new Exception("The user does not have access to the requested favourite.");
            }

            // Query execution and message building run in the culture chosen by GetCultureCode.
            using (CultureContext.AsCulture(GetCultureCode()))
            {
                var queryTime = Stopwatch.StartNew();
                Dorlavex.Query.ExecutionHelper.DatabaseQuery execution;
                try
                {
                    var validation = ExecutionValidation.CreateDefault(
                        databaseMetadata,
                        userDatabaseMetaData,
                        Master.DefinedPeriods,
                        Master.SettingsJson);

                    execution = new Dorlavex.Query.ExecutionHelper.DatabaseQuery(
                        AppContext.Master.Query.QueryService,
                        query,
                        database.ID,
                        databaseMetadata,
                        validation);

                    // Any exception from validation, construction or execution is classed
                    // QueryFailed and rethrown. The schedule decorator treats that type as
                    // retryable.
                    execution.Process(SystemSettingsRepository.Timeout);
                }
                catch (Exception ex)
                {
                    Result.FailureType = SubscriptionFailureType.QueryFailed;
                    throw;
                }

                Result.QueryTime = queryTime.Elapsed;

                // May skip on the query result, for example when the schedule suppresses empty
                // results and RowCount is 0. The test and alert flags also feed the decision.
                if (!ShouldSendBasedOnResults.Evaluate(isTest, Subscription.Favourite.QueryXml.IsAlert(), Subscription.Schedule.SuppressOnEmptyResult, execution.Result.RowCount))
                {
                    Result.SkippedSend = true;
                    return;
                }

                var smtpSettings = new DorlavexSmtpSettings(AppContext.Master);
                var factory = new SmtpMessageFactory(smtpSettings);

                // Do not modify preparing the message and sending. Emails are time sensitive. 
                var emailMessage = new SubscriptionEmail(AlertCaches, Subscribes, ApplicationUser, AppContext, Master, Subscription, this.BrandProvider, this._staticAssetsProvider, EntityConnectionString, GetDatabaseMetadata(database.Name))
                    .BuildFavouriteMessage(query, execution.Result, factory, isTest);

                // Recorded before sending, so the size is reported even if the SMTP send then
                // fails.
                Result.AttachmentSizeInBytes = emailMessage.AttachmentSizeInBytes;

                try
                {
                    new SmtpSender(smtpSettings).Send(emailMessage.Message);
                }
                catch
                {
                    Result.FailureType = SubscriptionFailureType.SmtpSendFailed;
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs no query, so QueryTime and AttachmentSizeInBytes stay at their defaults. The only
        /// checks are dashboard access and the SMTP send.
        /// </summary>
        private void SendDashboard(bool isTest)
        {
            if (!Master.User.AllDashboards.Any(f => f.ID == Subscription.DashboardID))
            {
                Result.FailureType = SubscriptionFailureType.UserDoesNotHaveAccessToDashboard;
                throw new Exception("The user does not have access to the requested dashboard.");
            }

            using (CultureContext.AsCulture(GetCultureCode()))
            {
                var smtpSettings = new DorlavexSmtpSettings(AppContext.Master);
                var factory = new SmtpMessageFactory(smtpSettings);

                // Do not modify preparing the message and sending. Emails are time sensitive. 
                var emailMessage = new SubscriptionEmail(AlertCaches, Subscribes, ApplicationUser, AppContext, Master, Subscription, this.BrandProvider, this._staticAssetsProvider, null, null)
                    .BuildDashboardMessage(factory, isTest);

                try
                {
                    new SmtpSender(smtpSettings).Send(emailMessage.Message);
                }
                catch
                {
                    Result.FailureType = SubscriptionFailureType.SmtpSendFailed;
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the user's language, else the system default, else en-US. A bare "en" becomes
        /// en-GB. For example, a blank user language and a system value of "en" give en-GB, and a
        /// user value of "fr-FR" gives fr-FR.
        /// </summary>
        private string GetCultureCode()
        {
            var cultureCode = "en-US";
            var userCultureCode = AppContext.Master.User.Language;
            if (!string.IsNullOrWhiteSpace(userCultureCode))
            {
                cultureCode = userCultureCode;
            }
            else
            {
                var systemCultureCode = SystemSettingsRepository.Default_Language;
                if (!string.IsNullOrWhiteSpace(systemCultureCode))
                {
                    cultureCode = systemCultureCode;
                }
            }

            if (cultureCode == "en")
            {
                cultureCode = "en-GB";
            }

            return cultureCode;
        }

        /// <summary>
        /// Looked up from the application cache on each call for the name passed; the latest
        /// result is kept on this sender.
        /// </summary>
        private DatabaseMetadata GetDatabaseMetadata(string databaseName) =>
            DatabaseMetadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(databaseName);

        /// <summary>
        /// Only a non-test alert favourite can be stopped here: its cached alert status, refreshed
        /// if required, must be one of the schedule's listed statuses. Dashboards and non-alert
        /// favourites always go ahead.
        /// </summary>
        private bool ShouldSend(ISubscription subscription, bool isTest)
        {
            if (isTest)
            {
                return true;
            }

            var isAlertFavouriteNew = subscription.FavouriteID != null && subscription.Favourite.QueryXml.IsAlert();
            if (isAlertFavouriteNew)
            {
                var schedule = subscription.Schedule;
                var alertCacheManger = new AlertCacheManager(AppContext, Master, subscription.Favourite, AlertCaches, ApplicationUser);
                var alertInfo = alertCacheManger.GetCachedAlertInfo(AlertCacheManager.CacheUpdateOptions.UPDATE_IF_REQUIRED);
                if (!schedule.AlertStatuses.Contains(alertInfo.Status))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
