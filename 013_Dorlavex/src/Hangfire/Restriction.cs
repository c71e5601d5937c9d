/*
 * Recomputes stored split restrictions after a database's history changes, one Hangfire job per
 * restriction. QueueAllForDatabase reads the master database for user-database rows with a
 * non-blank Split and for DefaultSplit settings. It enqueues a job for each, passing the database
 * history along. Each job reloads its row in the subdomain's master database and turns the XML
 * into a RestrictionXml. It lets Restrictions.UpdateFromDatabaseHistory adjust the model in place,
 * then writes the value back only when its string form has changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Hangfire;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using Shared.App.Session;

namespace Dorlavex.Hangfire
{
    public class Restriction : Base
    {
        /// <summary>
        /// Both queries share databaseHistory; each matching user row and each DefaultSplit setting
        /// becomes its own background job.
        /// </summary>
        public static void QueueAllForDatabase(string masterSqlConnectionString, int databaseID, string subdomain = null)
        {
            try
            {
                using (DorlavexMaster master = GetDorlavexMaster(masterSqlConnectionString))
                {
                    // This is still a query. Hangfire serializes job arguments at enqueue time,
                    // which enumerates it while master is open, so the enqueue loops must stay
                    // inside this using.
                    IQueryable<DatabaseHistory> databaseHistory = master.DatabaseHistories.Where(x => x.DatabaseID == databaseID);

                    // Null splits are filtered in SQL; blank or whitespace-only ones are removed
                    // in memory after ToList.
                    IEnumerable<UserDatabase> splitUserDatabases = master.UserDatabases.Where(x => x.DatabaseID == databaseID && x.Split != null).ToList().Where(x => !string.IsNullOrWhiteSpace(x.Split));

                    foreach (UserDatabase ud in splitUserDatabases)
                    {
                        QueueUserRestrictionUpdate(masterSqlConnectionString, databaseHistory, ud.UserID, ud.DatabaseID, subdomain);
                    }

                    // Only the setting ID is passed on; the job reloads the setting, so it works
                    // on the value current at run time.
                    IEnumerable<Setting> splitEnabledDatabases = master.Settings.Where(x => x.DatabaseID == databaseID && x.Value != null && x.Name.Equals("DefaultSplit"));

                    foreach (Setting restriction in splitEnabledDatabases)
                    {
                        QueueDatabaseRestrictionUpdate(masterSqlConnectionString, databaseHistory, restriction.ID, subdomain);
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "RESTRICTION", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Enqueue failures are logged rather than thrown, so one failed enqueue does not stop the
        /// loop in QueueAllForDatabase.
        /// </summary>
        public static void QueueDatabaseRestrictionUpdate(string masterSqlConnectionString, IEnumerable<DatabaseHistory> databaseHistory, int? restrictionID, string subdomain = null)
        {
            try
            {
                BackgroundJob.Enqueue(() => UpdateDatabaseRestriction(databaseHistory, restrictionID, subdomain));
            }
            catch (Exception ex)
            {
                LogException(ex, "RESTRICTION", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Same logging rule as the database variant; the job itself identifies the row by both
        /// userID and databaseID.
        /// </summary>
        public static void QueueUserRestrictionUpdate(string masterSqlConnectionString, IEnumerable<DatabaseHistory> databaseHistory, int? userID, int? databaseID, string subdomain = null)
        {
            try
            {
                BackgroundJob.Enqueue(() => UpdateUserRestriction(databaseHistory, userID, databaseID, subdomain));
            }
            catch (Exception ex)
            {
                LogException(ex, "RESTRICTION", masterSqlConnectionString);
            }
        }

        /// <summary>
        /// Returns quietly when the setting no longer exists or the history is empty. Nothing is
        /// caught here, so other exceptions reach Hangfire.
        /// </summary>
        public static void UpdateDatabaseRestriction(IEnumerable<DatabaseHistory> allHistory, int? restrictionID, string subdomain)
        {
            using (AppContext context = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
            {
                using (DorlavexMaster master = GetDorlavexMaster(context.GetMasterConnectionString()))
                {
                    Setting restriction = master.Settings.FirstOrDefault(x => x.ID == restrictionID);
                    if (restriction == null)
                    {
                        return;
                    }

                    if (!allHistory.Any())
                    {
                        return;
                    }

                    // get the xml model
                    RestrictionXml restrictionModel = null;
                    // Value is deserialized from its UTF-8 bytes; malformed XML makes Deserialize
                    // throw.
                    using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(restriction.Value)))
                    {
                        var serializer = new XmlSerializer(typeof(RestrictionXml));
                        restrictionModel = (RestrictionXml)serializer.Deserialize(memoryStream);
                    }

                    // serialization/deserialization returns null for empty lists so we need to take a copy before passing to the context to work out if we need to update 
                    string origRestrictionModel = restrictionModel.ToString();
                    // The database ID comes from the first history entry; QueueAllForDatabase
                    // filters every entry to one database.
                    context.Master.Restrictions.UpdateFromDatabaseHistory(restrictionModel, allHistory.First().DatabaseID);

                    // if the restrictions have changed we need to update the restriction
                    if (origRestrictionModel != restrictionModel.ToString())
                    {
                        // The stored value uses ToString(true), while change detection compares
                        // the plain ToString() output from before and after the update.
                        restriction.Value = restrictionModel.ToString(true);
                        restriction.ModifiedOn = DateTime.UtcNow;
                    }
                    master.SaveChanges();
                }
            }
        }

        /// <summary>
        /// User-level twin of UpdateDatabaseRestriction, keyed by database and user. A missing row
        /// or a blank Split ends the job, and all errors are logged instead of thrown.
        /// </summary>
        public static void UpdateUserRestriction(IEnumerable<DatabaseHistory> allHistory, int? userID, int? databaseID, string subdomain)
        {
            try
            {
                using (AppContext context = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                {
                    using (DorlavexMaster master = GetDorlavexMaster(context.GetMasterConnectionString()))
                    {
                        UserDatabase restriction = master.UserDatabases.FirstOrDefault(x => x.DatabaseID == databaseID && x.UserID == userID);
                        if (restriction == null || string.IsNullOrWhiteSpace(restriction.Split))
                        {
                            return;
                        }

                        // serialization/deserialization returns null for empty lists so we need to take a copy before passing to the context to work out if we need to update
                        RestrictionXml restrictionModel = restriction.SplitXml;
                        string origRestrictionModel = restrictionModel.ToString();
                        // An empty history makes First throw, and the catch below logs it.
                        context.Master.Restrictions.UpdateFromDatabaseHistory(restrictionModel, allHistory.First().DatabaseID);
                        // if the restrictions have changed we need to update the restriction
                        if (origRestrictionModel != restrictionModel.ToString())
                        {
                            restriction.Split = restrictionModel.ToString(true);
                            restriction.ModifiedOn = DateTime.UtcNow;
                        }
                        master.SaveChanges();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The connection string is looked up by subdomain again because the failure may
                // have happened before the context existed.
                LogException(ex, "RESTRICTION", GetMasterConnectionString(subdomain));
            }
        }
    }
}
