using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Hangfire;
using Hangfire.Server;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;

namespace Dorlavex.Hangfire
{
    /// <summary>
    /// Rebuilds cached alert results per favourite and user. Public entry points log failures to
    /// the master database instead of rethrowing.
    /// </summary>
    public class AlertCache : Base, IAlertCache
    {
        private readonly IJobHelper _jobHelper;

        public AlertCache(
            Lazy<IExplicitSessionScopeFactory> lazyExplicitSessionScopeFactory,
            IJobHelper jobHelper)
        {
            LazyExplicitSessionScopeFactory = lazyExplicitSessionScopeFactory;
            _jobHelper = jobHelper;
        }

        private Lazy<IExplicitSessionScopeFactory> LazyExplicitSessionScopeFactory { get; }

        /// <summary>
        /// Delete each alert cache for a database and then queue them
        /// </summary>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <param name="master">Phoca master model</param>
        /// <param name="databaseID">The ID of the database</param>
        /// <param name="subdomain">The subdomain of the org</param>
        public void DeleteAndQueueAllForDatabase(string masterSqlConnectionString, DorlavexMaster master, int databaseID, string subdomain = null)
        {
            try
            {
                // Deletes are saved before any refresh is queued, so queued refresh jobs never see
                // the old cache rows.
                var database = master.Databases.Find(databaseID);
                DeleteAllForDatabase(database, master);
                QueueAllForDatabase(database, masterSqlConnectionString, subdomain);
            }
            catch (Exception exception)
            {
                LogException(exception, "ALERTCACHE", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Delete all alert caches for a database
        /// </summary>
        /// <param name="database">Database model</param>
        /// <param name="master">Phoca master model</param>
        private static void DeleteAllForDatabase(Models.Master.Database database, DorlavexMaster master)
        {
            // The explicit Func cast picks the IEnumerable overload of SelectMany. ToList
            // materialises the rows so removing them does not change a collection being
            // enumerated.
            var alertCaches = database.Favourites.SelectMany((Func<Models.Master.Favourite, IEnumerable<Models.Master.AlertCache>>) (f => f.AlertCaches)).ToList();
            foreach (var alertCache in alertCaches)
                master.AlertCaches.Remove(alertCache);
            // All removals are saved in one call. A database with no caches saves no changes.
            master.SaveChanges();
        }

        /// <summary>
        /// Queue all alerts and their users for a database
        /// </summary>
        /// <param name="database">Database model</param>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <param name="subdomain">The subdomain of the org</param>
        private void QueueAllForDatabase(Models.Master.Database database, string masterSqlConnectionString, string subdomain = null)
        {
            try
            {
                // Only favourites whose query XML marks them as alerts are queued.
                var alerts = database.Favourites.Where(f => f.QueryXml.IsAlert());
                foreach (var alert in alerts)
                {
                    // Users to refresh are the owner, users who favourited the alert, and users of
                    // any folder holding it.
                    var userIDs = new List<int>();
                    if (alert.OwnerID != null)
                        userIDs.Add((int) alert.OwnerID);
                    // Union drops duplicates, so an owner with ID 5 who also favourited the alert
                    // gets one job, not two.
                    userIDs = userIDs.Union(alert.UserFavourites.Select(uf => uf.UserID)).ToList();
                    userIDs = userIDs.Union(alert.Folders.SelectMany(f => f.UserFolders).Select(uf => uf.UserID)).ToList();
                    foreach (var userID in userIDs)
                        QueueRefresh(masterSqlConnectionString, alert.ID, userID, subdomain);
                }
            }
            catch (Exception exception)
            {
                LogException(exception, "ALERTCACHE", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Queue an alert caches for a favourite and user
        /// </summary>
        /// <param name="masterSqlConnectionString">Connection string to the master database</param>
        /// <param name="favouriteID">The ID of the favourite</param>
        /// <param name="userID">The ID of the user</param>
        /// <param name="subdomain">The subdomain of the org</param>
        private void QueueRefresh(string masterSqlConnectionString, int favouriteID, int userID, string subdomain = null)
        {
            try
            {
                // Hangfire serialises the arguments and runs the job later on a fresh resolved
                // instance. The subdomain travels with the job so the right organisation is found.
                BackgroundJob.Enqueue<Hangfire.AlertCache>(alertCache => alertCache.Refresh(favouriteID, userID, subdomain));
            }
            catch (Exception exception)
            {
                LogException(exception, "ALERTCACHE", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Refresh and update a single alert cache model
        /// </summary>
        /// <param name="favouriteID">The ID of the favourite</param>
        /// <param name="userID">The ID of the user</param>
        /// <param name="subdomain">The subdomain of the org</param>
        [Queue("echo")]
        public void Refresh(int favouriteID, int userID, string subdomain)
        {
            // This lookup sits outside the try, so a failure here is not logged by this method.
            var masterSqlConnectionString = _jobHelper.GetHangfireOrganisation(subdomain).MasterConnectionString;
            try
            {
                using (var master = GetDorlavexMaster(masterSqlConnectionString))
                {
                    var favourite = master.Favourites.Find(favouriteID);
                    // The favourite or user may have been deleted after queueing; the job then
                    // ends without logging.
                    if (favourite == null)
                        return;
                    var user = master.Users.Find(userID);
                    if (user == null)
                        return;
                    master.User = user;

                    // The scope and session use the user's name, so resolved contexts and
                    // authorisation checks act as that user.
                    using (var scopedJobContainer = LazyExplicitSessionScopeFactory.Value.CreateNewScope(subdomain, master.User.Username))
                    using (var appContext = new AppContext(
                        CurrentSession.CreateExplicit(master.User.Username, subdomain, scopedJobContainer.Resolve<IIsCloudy>()),
                        connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                    {
                        var alertCacheContext = scopedJobContainer.Resolve<Dorlavex.Master.Contexts.IAlertCacheContext>();
                        var authRequestor = scopedJobContainer.Resolve<IAuthorisationRequestor>();
                        var alertCacheManager = new AlertCacheManager(appContext, master, favourite, alertCacheContext, authRequestor);
                        // The cache is rebuilt only when the manager finds it needs updating.
                        alertCacheManager.GetCachedAlertInfo(AlertCacheManager.CacheUpdateOptions.UPDATE_IF_REQUIRED);
                    }
                }
            }
            catch (Exception exception)
            {
                LogException(exception, "ALERTCACHE", masterSqlConnectionString);
            }
        }
    }
}
