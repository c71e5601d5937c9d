/*
 * Runs scheduled report subscriptions as Hangfire background jobs for each organisation. Schedule
 * hands every organisation to EnqueueOrganisation, which enqueues a Process job unless the job ID
 * stored in system settings is still enqueued, processing or scheduled. Process fills in NextRun
 * for subscribes that have none and are not tied to a database build, saves, then calls Send for
 * each due subscribe. Send reloads the subscribe, opens a session scope for its user and runs a
 * chain of sender decorators around SubscriptionSender. SendOnScheduledDatabaseBuild and SendTest
 * are further job entry points, queued by QueueAllForDatabase and QueueTestSubscription, and both
 * reuse the same sender chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Autofac;
using CSharpFunctionalExtensions;
using Hangfire;
using static Dorlavex.Hangfire.JobHelper;
using NLog;
using Dorlavex.App;
using Dorlavex.Branding;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Identity;
using Dorlavex.Models.Hangfire;
using Dorlavex.Models.Master;
using Dorlavex.Models.Subscriptions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Newtonsoft.Json;
using Shared.App;
using Shared.App.Session;
using Task = System.Threading.Tasks.Task;

namespace Dorlavex.Hangfire
{
    /// <summary>
    /// Jobs are enqueued against ISubscription, so Hangfire builds an instance through its job
    /// activator before calling the queued method.
    /// </summary>
    public class Subscription : Base, ISubscription
    {
        /// <summary>
        /// The scope factory is wrapped in Lazy, so it is only created when Send, SendTest or
        /// EnqueueOrganisation first reads Value.
        /// </summary>
        public Subscription(
            IJobHelper jobHelper,
            Lazy<IExplicitSessionScopeFactory> lazyExplicitSessionScopeFactory
        )
        {
            JobHelper = jobHelper;
            LazyExplicitSessionScopeFactory = lazyExplicitSessionScopeFactory;
        }

        private IJobHelper JobHelper { get; }
        private Lazy<IExplicitSessionScopeFactory> LazyExplicitSessionScopeFactory { get; }

        public void Process(string subdomain)
        {
            // This lookup sits outside the try, so the catch can pass the connection string to
            // LogException; an exception thrown here goes straight to Hangfire.
            string connectionString = JobHelper.GetHangfireOrganisation(subdomain).MasterConnectionString;
            try
            {
                // Locked cloud organisations are skipped before the database is opened.
                if (Cloudy.IsLockedCloudOrg(subdomain))
                {
                    return;
                }

                using (DorlavexMaster master = GetDorlavexMaster(connectionString))
                {
                    // Without SMTP the method returns before computing any NextRun values, so
                    // unscheduled subscribes stay unscheduled until a later run.
                    if (!master.IsSMTPAvailable)
                    {
                        return;
                    }

                    // Go through the subscribes that aren't scheduled and work out when using simple scheduling.
                    foreach (Dorlavex.Models.Master.Subscribe subscribe in master.Subscribes.Where(s => !s.NextRun.HasValue).ToList().Where(s => !s.Schedule.IsOnScheduledDatabaseBuild()))
                    {
                        // The next run is worked out in the subscribing user's time zone.
                        subscribe.NextRun = new NextRunTimeCalculator().Calculate(subscribe.Schedule, subscribe.User.TimeZoneInfo);
                    }

                    // The loop below queries the database, which cannot see unsaved NextRun
                    // values, so they must be saved first or newly scheduled subscribes that are
                    // already due would be missed this run.
                    master.SaveChanges();

                    // Handle all the remaining subscribes until there's none left.
                    List<int> attemptedSubscribeIDs = new List<int>();
                    Dorlavex.Models.Master.Subscribe subscribe2;
                    // The query runs again on each pass, so changes Send makes through its own
                    // context are seen. A null NextRun makes the comparison false, so those rows
                    // never match. Ordering by DashboardID then FavouriteID sends subscribes for
                    // the same entity one after another.
                    while ((subscribe2 = master.Subscribes
                               .OrderBy(s => s.DashboardID)
                               .ThenBy(s => s.FavouriteID)
                               .FirstOrDefault(s => s.NextRun < DateTime.UtcNow && !attemptedSubscribeIDs.Contains(s.ID))) != null)
                    {
                        // Send uses its own DorlavexMaster and catches its own exceptions, so one
                        // failing subscribe does not end the loop.
                        Send(subscribe2.ID, connectionString, subdomain);
                        attemptedSubscribeIDs.Add(subscribe2.ID);
                    }
                }
            }
            catch (Exception exception)
            {
                // Only failures in the scheduling step or the query reach here, and they end this
                // run.
                LogException(exception, "SUBSCRIPTIONS", connectionString);
            }
        }

        /// <summary>
        /// Only one job is queued here. That job finds the matching subscribes when it runs.
        /// </summary>
        public void QueueAllForDatabase(int databaseID, string subdomain)
        {
            BackgroundJob.Enqueue<ISubscription>(subscription => subscription.SendOnScheduledDatabaseBuild(databaseID, subdomain));
        }

        /// <summary>
        /// The returned Hangfire job ID lets the caller track the test send. The model is stored as
        /// a job argument.
        /// </summary>
        public string QueueTestSubscription(TestSubscription model, string subdomain)
        {
            return BackgroundJob.Enqueue<ISubscription>(subscription => subscription.SendTest(model, subdomain));
        }

        /// <summary>
        /// Failures for one organisation are logged through Cloudy.LogException together with the
        /// failure message.
        /// </summary>
        public void Schedule()
        {
            new OrganisationTaskRunner(
                    () => JobHelper.GetHangfireOrganisations(),
                    Cloudy.LogException
                )
                .Run(new OrganisationTaskRequest
                    {
                        Task = EnqueueOrganisation,
                        TaskType = "SUBSCRIPTIONS",
                        TaskFailureMessage = "Exception scheduling subscriptions."
                    }
                );
        }

        /// <summary>
        /// The subscribe is reloaded by ID and its lock and due state are checked again, because
        /// time passes between queueing and sending. A subscribe with a null NextRun fails the
        /// &gt;= test and is still sent, which is how database-build subscribes get through.
        /// </summary>
        private void Send(int subscriptionID, string masterConnectionString, string subdomain)
        {
            try
            {
                if (Cloudy.IsLockedCloudOrg(subdomain))
                {
                    return;
                }

                using (DorlavexMaster master = GetDorlavexMaster(masterConnectionString))
                {
                    Dorlavex.Models.Master.Subscribe subscribe = master.Subscribes.SingleOrDefault(s => s.ID == subscriptionID);
                    if (subscribe == null || subscribe.NextRun >= DateTime.UtcNow)
                    {
                        return;
                    }

                    // The entity name and attempt number are only used in log messages.
                    string entityName = (SubscriptionHelper.GetSubscriptionEntityType(subscribe) == SubscriptionHelper.SubscriptionEntityType.Favourite)
                        ? subscribe.Favourite.Name
                        : subscribe.Dashboard.Name;
                    int attemptNumber = subscribe.RetryCount + 1;

                    // The scope and the explicit session both belong to the subscribing user, so
                    // every service resolved below runs as that user. Both are disposed once the
                    // send finishes.
                    using (var scope = LazyExplicitSessionScopeFactory.Value.CreateNewScope(subdomain, subscribe.User.Username))
                    {
                        using (var appContext = new AppContext(
                                CurrentSession.CreateExplicit(
                                    subscribe.User.Username,
                                    subdomain,
                                    scope.Resolve<IIsCloudy>()
                                )
                            ))
                        {
                            Logger.Info("Sending subscription {id} {entityName}, attempt {attemptNumber}.", subscribe.ID, entityName, attemptNumber);
                            
                            // Dependencies are resolved from the user's scope and passed in, so
                            // the whole sender chain shares one session.
                            ISubscriptionSender sender = CreateSubscriptionSender(
                                masterConnectionString,
                                master,
                                appContext,
                                scope.Resolve<IAlertCacheContext>(),
                                scope.Resolve<ISubscribeContext>(),
                                scope.Resolve<ISystemSettingRepository>(),
                                scope.Resolve<IAuthorisationRequestor>(),
                                scope.Resolve<IBrandProvider>(),
                                scope.Resolve<IStaticAssetsProvider>()
                            );
                            sender.Send(subscribe, isTest: false);
                            // A send can report success, a skip or neither. In the last case
                            // nothing more is logged here.
                            if (sender.Result.SuccessfulSend)
                            {
                                Logger.Info("Sending subscription {subscriptionID} {entityName} succeeded, attempt {attemptNumber}.", subscribe.ID, entityName, attemptNumber);
                            }
                            if (sender.Result.SkippedSend)
                            {
                                Logger.Info("Sending subscription {subscriptionID} {entityName} was skipped, attempt {attemptNumber}.", subscribe.ID, entityName, attemptNumber);
                            }
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed. The caller's loop carries on with the
                // next subscribe.
                Logger.Error(exception, "Sending subscription {subscriptionID} failed.", subscriptionID);
                LogException(exception, "SUBSCRIPTIONS", masterConnectionString);
            }
        }

        /// <summary>
        /// Sends an "unsubscribed" metric only when Send_Health_Check is on. Database lookups
        /// finish before the context is disposed, and the metric is then posted without waiting.
        /// </summary>
        public void SendHealthCheckUnsubscribeMetric(
            ISystemSettingRepository systemSettings,
            ILicenceSettingContext licenceSettings,
            Dorlavex.Master.Models.Subscribe model,
            string masterConnectionString
        )
        {
            if (!systemSettings.Send_Health_Check)
            {
                return;
            }

            string endpointURL = systemSettings.Service_URL;
            User subscriptionUser = new User();
            string organisationName = licenceSettings.Licence_Name;
            // An empty Favourite only marks that a lookup is needed. It is replaced by the loaded
            // row, or by null if none exists.
            Models.Master.Favourite favourite = model.FavouriteID.HasValue ? new Models.Master.Favourite() : null;

            using (DorlavexMaster database = GetDorlavexMaster(masterConnectionString))
            {
                if (favourite != null)
                {
                    favourite = database.Favourites
                    .SingleOrDefault(f => f.ID == model.FavouriteID);
                }

                // The new User above is always replaced by this lookup's result.
                subscriptionUser = database.Users
                    .SingleOrDefault(u => u.ID == model.UserID);
            }

            // The metric is sent on a separate task that nobody waits for. The caller returns at
            // once, and exceptions inside the task are not seen here.
            Task.Factory.StartNew(() =>
                HealthCheck.SendMetric(CreateUnsubscribeMetricRequest(
                        organisationName,
                        model,
                        favourite?.QueryXml.IsAlert() ?? false,
                        UserId.From(subscriptionUser.ID)),
                        endpointURL)
            );
        }

        /// <summary>
        /// Jobs for this method go to the "echo" Hangfire queue.
        /// </summary>
        [Queue("echo")]
        public void SendOnScheduledDatabaseBuild(int databaseID, string subdomain)
        {
            if (Cloudy.IsLockedCloudOrg(subdomain))
            {
                return;
            }

            // There is no user for the subscription at this point, so the session is opened as the
            // fixed "dorlavex" account. Each Send then opens its own session for the subscribing
            // user.
            using (var appContext = new AppContext(
                       CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())
                   ))
            {
                // The connection string is read once and passed to each Send, which opens its own
                // master context.
                string masterConnectionString = appContext.GetMasterConnectionString();
                foreach (Dorlavex.Master.Models.Subscribe subscribe in appContext.Master.Subscribes.GetAllForScheduledDatabaseBuild(databaseID))
                {
                    // Send checks the lock and due state again for each subscribe and catches its
                    // own failures, so one failure does not stop the rest.
                    Send(subscribe.ID, masterConnectionString, subdomain);
                }
            }
        }

        /// <summary>
        /// Test sends go to the "alpha" queue. Any failure is logged and swallowed, so Hangfire
        /// sees the job as finished.
        /// </summary>
        [Queue("alpha")]
        public void SendTest(TestSubscription subscription, string subdomain)
        {
            string masterConnectionString = GetMasterConnectionString(subdomain);
            // entityID stays 0 when the entity type is neither a favourite nor a dashboard, and
            // log messages then show 0.
            int entityID = 0;
            SubscriptionHelper.SubscriptionEntityType entityType = SubscriptionHelper.GetSubscriptionEntityType(subscription);

            try
            {
                using (DorlavexMaster master = GetDorlavexMaster(masterConnectionString))
                {
                    // User, Favourite and Dashboard are loaded onto the test model so the sender
                    // has the same navigation data a stored subscribe would have.
                    subscription.User = master.Users.Find(subscription.UserID);
                    if (entityType == SubscriptionHelper.SubscriptionEntityType.Favourite)
                    {
                        subscription.Favourite = master.Favourites.Find(subscription.FavouriteID);
                        entityID = subscription.FavouriteID.Value;
                    }
                    else if (entityType == SubscriptionHelper.SubscriptionEntityType.Dashboard)
                    {
                        subscription.Dashboard = master.Dashboards.Find(subscription.DashboardID);
                        entityID = subscription.DashboardID.Value;
                    }

                    using (var scope = LazyExplicitSessionScopeFactory.Value.CreateNewScope(subdomain, subscription.User.Username))
                    {
                        using (var appContext = new AppContext(
                                CurrentSession.CreateExplicit(
                                    subscription.User.Username,
                                    subdomain,
                                    scope.Resolve<IIsCloudy>()
                                )
                            ))
                        {
                            Logger.Info("Sending test subscription for {entityType} {entityID} and user {userID}.", entityType, entityID, subscription.UserID);
                                
                            ISubscriptionSender sender = CreateSubscriptionSender(
                                masterConnectionString,
                                master,
                                appContext,
                                scope.Resolve<IAlertCacheContext>(),
                                scope.Resolve<ISubscribeContext>(),
                                scope.Resolve<ISystemSettingRepository>(),
                                scope.Resolve<IAuthorisationRequestor>(),
                                scope.Resolve<IBrandProvider>(),
                                scope.Resolve<IStaticAssetsProvider>()
                            );
                            // The second argument marks this as a test send, unlike the false
                            // passed in Send.
                            sender.Send(subscription, true);

                            if (sender.Result.SuccessfulSend)
                            {
                                Logger.Info("Sending test subscription for {entityType} {entityID} and user {userID} succeeded.", entityType, entityID, subscription.UserID);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // entityID may still be 0 if the failure happened before the entity was loaded.
                Logger.Error(exception, "Sending test subscription for {entityType} {entityID} and user {userID} failed.", entityType, entityID, subscription.UserID);
                LogException(exception, "SUBSCRIPTIONS", masterConnectionString);
            }
        }

        /// <summary>
        /// Builds a request holding one metric with Count 1. Its Detail is an indented JSON object
        /// of the schedule frequency, subscription type, alert flag and day of month, stamped with
        /// the current UTC time.
        /// </summary>
        private static Dorlavex.Cloud.HealthCheck.MetricsRequestModel CreateUnsubscribeMetricRequest(
            string licenceName,
            Dorlavex.Master.Models.Subscribe model,
            bool isAlert,
            UserId userid
            )
        {
            DateTime utcNow = DateTime.UtcNow;

            return new MetricsRequestModel
            {
                LicenceName = licenceName,
                Metrics = new List<MetricModel>
                {
                    new MetricModel
                    {
                        Count = 1,
                        Group = null,
                        Detail = JsonConvert.SerializeObject(
                            new
                            {
                                Frequency = model.Schedule.Frequency,
                                Type = model.Type,
                                IsAlert = isAlert,
                                DayOfMonth = model.Schedule?.DayOfMonth,
                            },
                            Formatting.Indented),
                        Name = "Subscription Unsubscribed",
                        Product = "Dorlavex",
                        OrgUserID = userid.Value,
                        Moment = utcNow
                    }
                }
            };
        }

        /// <summary>
        /// A null job ID means no Process job has been recorded, so subscriptions are treated as
        /// not running.
        /// </summary>
        private bool AreSubscriptionsRunning(ISystemSettingRepository settings)
        {
            
            string jobID = settings.Subscriptions_Job_ID;
            return jobID != null && JobHelper.IsJobEnqueuedProcessingOrScheduled(jobID);
        }

        /// <summary>
        /// SubscriptionSender is wrapped by the master-log decorator, then the metric decorator,
        /// then the schedule decorator, which is the outermost and receives a
        /// NextRunTimeCalculator. Calls on the returned object enter the outermost decorator first.
        /// </summary>
        private ISubscriptionSender CreateSubscriptionSender(
            string masterConnectionString,
            DorlavexMaster master,
            AppContext appContext,
            IAlertCacheContext alertCacheContext,
            ISubscribeContext subscribes,
            ISystemSettingRepository systemSettingRepository,
            IAuthorisationRequestor applicationUser,
            IBrandProvider brandProvider,
            IStaticAssetsProvider staticAssetsProvider
        )
        {
            return new SubscriptionSenderScheduleDecorator(
                master,
                new NextRunTimeCalculator(),
                new SubscriptionSenderMetricDecorator(
                    appContext,
                    new SubscriptionSenderMasterLogDecorator(
                        master,
                        new SubscriptionSender(
                            appContext,
                            master,
                            GetDorlavexMasterEntityConnectionString(masterConnectionString),
                            alertCacheContext,
                            subscribes,
                            systemSettingRepository,
                            applicationUser,
                            brandProvider,
                            staticAssetsProvider
                        )
                    )
                )
            );
        }

        /// <summary>
        /// This keeps at most one Process job active per organisation. If the stored job is still
        /// enqueued, processing or scheduled, nothing new is queued.
        /// </summary>
        private void EnqueueOrganisation(HangfireOrganisation org)
        {
            // The scope is opened as the fixed "dorlavex" account because no user is involved at
            // this stage.
            using (var scope = LazyExplicitSessionScopeFactory.Value.CreateNewScope(org.Subdomain, "dorlavex"))
            {
                var systemSettings = scope.Resolve<ISystemSettingRepository>();
                if (AreSubscriptionsRunning(systemSettings))
                {
                    return;
                }

                string jobID = BackgroundJob.Enqueue<ISubscription>(subscription => subscription.Process(org.Subdomain));
                // Storing the new job ID lets the next Schedule call detect this job through
                // AreSubscriptionsRunning.
                systemSettings.Subscriptions_Job_ID = jobID;   
            }
        }

        /// <summary>
        /// One logger is shared by all instances of this class.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
