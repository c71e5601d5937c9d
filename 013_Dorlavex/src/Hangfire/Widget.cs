/*
 * Queues Hangfire jobs that refresh widget queries after a database changes. QueueAllForDatabase
 * collects widgets whose DatabaseID matches, plus nested widgets (no QueryXml, Type "Nested") that
 * report using that database, and calls QueueUpdate for each. Each queued UpdateWidget job reloads
 * its widget, runs WidgetQueryUpdater under a "dorlavex" session and saves.
 */
using Dorlavex.Models.Master;
using Dorlavex.Models.Master.QueryUpdating;
using Hangfire;
using System.Collections.Generic;
using System.Linq;
using System.Web.Hosting;
using Shared.App;
using Shared.App.Session;
using Dorlavex.Models;

namespace Dorlavex.Hangfire
{
    public class Widget : Base
    {
        public static void QueueAllForDatabase(string masterSqlConnectionString, int databaseID, string subdomain = null)
        {
            try
            {
                using (DorlavexMaster master = GetDorlavexMaster(masterSqlConnectionString))
                {
                    List<int> updateIDsQueued = new List<int>();

                    // Widgets that point straight at the database are collected first.
                    updateIDsQueued.AddRange(master.Widgets.Where(x => x.DatabaseID == databaseID).Select(x => x.ID));

                    foreach (var widget in master.Widgets.Where(x => x.QueryXml == null && x.Type == "Nested"))
                    {
                        // This is a nested widget, have to do some work to determine if we need to update these too.
                        if (widget.UsesDatabase(databaseID))
                        {
                            updateIDsQueued.Add(widget.ID);
                        }
                    }

                    // QueueUpdate catches its own errors, so one failed enqueue does not stop the
                    // rest.
                    foreach (int updateID in updateIDsQueued)
                    {
                        QueueUpdate(masterSqlConnectionString, updateID, subdomain);
                    }
                }
            }
            catch (System.Exception exception)
            {
                LogException(exception, "WIDGET", masterSqlConnectionString);
            }
        }

        public static void QueueUpdate(string masterSqlConnectionString, int widgetID, string subdomain = null)
        {
            try
            {
                // Only widgetID and subdomain are stored with the job. The job looks up the
                // connection string again from the subdomain, so masterSqlConnectionString here is
                // only used for logging.
                BackgroundJob.Enqueue(() => UpdateWidget(widgetID, subdomain));
            }
            catch (System.Exception exception)
            {
                LogException(exception, "WIDGET", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Runs on the "echo" queue. A widget deleted after queueing is found missing and the job
        /// returns quietly.
        /// </summary>
        [Queue("echo")]
        public static void UpdateWidget(int widgetID, string subdomain)
        {
            string connectionString = GetMasterConnectionString(subdomain);

            try
            {
                using (DorlavexMaster master = GetDorlavexMaster(connectionString))
                {
                    Dorlavex.Models.Master.Widget widget = master.Widgets.Find(widgetID);
                    if (widget == null)
                    {
                        return;
                    }

                    using (var appContext = new AppContext(
                               CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())
                           ))
                    {
                        // The updater works through appContext's master, but the widget is tracked
                        // by the outer context. The SaveChanges below is what stores any changes
                        // Update makes to the widget.
                        new WidgetQueryUpdater(appContext.Master, appContext.Cache.DatabaseMetadataCache).Update(widget);
                    }

                    master.SaveChanges();
                }
            }
            catch (System.Exception exception)
            {
                LogException(exception, "WIDGET", connectionString);
            }
        }
    }
}
