/*
 * Keeps one activity counter row per user, target and day for dashboards, databases and map use,
 * and offers create, read, update and delete for those rows. The CRUD methods validate a model,
 * map it to or from an entity using the base-class helpers, and save at once. Each Log method
 * looks up today's row, adds it with a count of 1 or increments it, and saves. If that throws, it
 * records the exception and deletes every matching row except the one with the lowest ID, so a
 * later call matches one row. Dashboard and database logging also send a usage record to
 * MasterLogger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CSharpFunctionalExtensions;


using Dorlavex.Branding;
using Dorlavex.Identity;
using Dorlavex.InternalAnalytics.Logs;
using Dorlavex.Master.Loggers;
using Entities = Dorlavex.Master.Entities;
using Newtonsoft.Json;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.App.Session;
using Shared.Exceptions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// LogActivity context.
    /// </summary>
    public class LogActivityContext : MasterEntityContext<LogActivity, Entities.LogActivity>
    {
        /// <summary>
        /// Supplies the organisation ID that is attached to every dashboard and database usage
        /// record.
        /// </summary>
        private IOrganisationProvider OrganisationProvider { get; }
        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogActivityContext"/> class.
        /// </summary>
        /// <param name="master">Master.</param>
        /// <param name="authorisationRequestor">Authorisation requestor.</param>
        /// <param name="organisationProvider">Organisation provider.</param>
        /// <param name="applicationErrorLogger"></param>
        public LogActivityContext(MasterContext master, IAuthorisationRequestor authorisationRequestor, IOrganisationProvider organisationProvider, IApplicationErrorLogger applicationErrorLogger)
            : base(master, master.MasterEntities, authorisationRequestor)
        {
            OrganisationProvider = organisationProvider;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        /// <summary>
        /// Create the specified model.
        /// </summary>
        /// <param name="model">Model.</param>
        public void Create(LogActivity model)
        {
            // Validation runs before anything is added, so an invalid model throws
            // NotValidException and leaves the store unchanged.
            Validate(model);

            var entity = new Entities.LogActivity();

            MapModelToEntity(model, entity);

            // Adding and saving happen together, so each Create call writes one row.
            Master.MasterEntities.LogActivities.Add(entity);

            Master.MasterEntities.SaveChanges();

            // The ID generated on save is copied back, so the caller's model can then be passed to
            // Update or Delete.
            model.ID = entity.ID;
        }

        /// <summary>
        /// Delete the specified id.
        /// </summary>
        /// <param name="id">ID.</param>
        public void Delete(int id)
        {
            // The entity is loaded through the base-class lookup and then removed and saved in the
            // same call.
            var entity = GetEntityByID(id);

            Master.MasterEntities.LogActivities.Remove(entity);

            Master.MasterEntities.SaveChanges();
        }

        public IEnumerable<LogActivity> GetAllAfterDate(DateTime date, ActivityType activityType)
        {
            // Returns rows dated strictly after the given date where exactly one target is set,
            // matching the type. A row with both DatabaseID and DashboardID set, or neither, is
            // excluded from both types, and a row dated exactly on the date is excluded.
            var entities = Master.MasterEntities.LogActivities.Where(la => la.Date > date && ((activityType == ActivityType.Database && ((la.DatabaseID != null) && (la.DashboardID == null))) || (activityType == ActivityType.Dashboard && ((la.DashboardID != null) && (la.DatabaseID == null)))));

            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<LogActivity> GetAllForUserDatabase(int databaseID, int userID)
        {
            // Covers every day's row for this user and database, with no date limit.
            var entities = Master.MasterEntities.LogActivities.Where(la => la.DatabaseID == databaseID && la.UserID == userID);

            return CreateModelsFromEntities(entities);
        }

        public LogActivity GetLatestForDatabase(int databaseID)
        {
            // Orders by Date descending and takes the first, giving the most recent day logged for
            // the database by any user.
            var entity = Master.MasterEntities.LogActivities.Where(la => la.DatabaseID == databaseID).OrderByDescending(la => la.Date).FirstOrDefault();

            return CreateModelFromEntity(entity);
        }

        public LogActivity GetByID(int id)
        {
            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        public void Update(LogActivity model)
        {
            // The model must pass validation and its ID must identify an existing row, whose
            // fields are then overwritten from the model.
            Validate(model);

            var entity = GetEntityByID(model.ID);

            MapModelToEntity(model, entity);

            Master.MasterEntities.SaveChanges();
        }

        public void LogDashboardActivity(int dashboardID)
        {
            // The day from TodayForCurrentUser is part of the row key, so repeat views on the same
            // day add to one row.
            var date = Master.TodayForCurrentUser();
            // A blank username means the view is counted against the anonymous row, whose UserID
            // is null.
            var logWithUser = !string.IsNullOrWhiteSpace(Master.User.Username);

            try
            {
                // SingleOrDefault throws when more than one row matches the user, dashboard and
                // day. Control then passes to the catch block, which keeps only the lowest-ID row
                // and so lets the next call succeed.
                var existing = Master.MasterEntities.LogActivities.SingleOrDefault(l => (logWithUser && l.UserID == Master.User.ID || (!logWithUser && l.UserID == null)) && l.DashboardID == dashboardID && l.Date == date);

                if (existing == null)
                {
                    // The user is set through the User navigation property, not UserID. For
                    // anonymous views it is null.
                    Master.MasterEntities.LogActivities.Add(new Entities.LogActivity { Date = date, User = logWithUser ? Master.UserEntity : null, DashboardID = dashboardID, Count = 1 });
                }
                else
                {
                    existing.Count = existing.Count + 1;
                }

                Master.MasterEntities.SaveChanges();
            }
            catch (Exception e)
            {
                // Due to abstraction of context classes, this can cause cache conflicts when logging persistent user activity
                // Log the error and carry on
                ApplicationErrorLogger.LogException(e, "EXCEPTION");

                // get the duplicates
                var dupes = Master.MasterEntities.LogActivities.Where(l => (logWithUser && l.UserID == Master.User.ID || (!logWithUser && l.UserID == null)) && l.DashboardID == dashboardID && l.Date == date);

                // if we indeed have some
                if (dupes.Count() > 1)
                {
                    // remove all but the first one
                    Master.MasterEntities.LogActivities.RemoveRange(dupes.Where(l2 => l2.ID != dupes.Min(l => l.ID)));

                    // save changes
                    Master.MasterEntities.SaveChanges();
                }
            }

            // This is a separate try, so the usage record is still sent when the counter update
            // above failed.
            try
            {
                // The user ID sent is null for anonymous views, which keeps them apart from
                // signed-in users.
                MasterLogger.LogDashboardUsage(logWithUser ? Master.UserEntity.ID : (int?)null, dashboardID,OrganisationProvider.Organisation.ID);
            }
            catch (Exception ex)
            {
                // If sending fails, the error is logged with a JSON array that holds one object of
                // the dashboard, user and organisation IDs. Null-conditional access keeps a
                // missing user or organisation from throwing inside the handler.
                MasterLogger.LogError(DashboardUsageLog.LogType, ex.ToString(), JsonConvert.SerializeObject(new[] { new { DashboardID = dashboardID, UserID = logWithUser ? Master?.UserEntity?.ID : (int?)null, OrganisationID = OrganisationProvider.Organisation?.ID } }));
            }
        }

        public void LogDatabaseActivity(int databaseID)
        {
            var date = Master.TodayForCurrentUser();

            // Counter rows are kept only when the user ID is non-zero. The usage record below is
            // sent either way, with the raw ID, which may be 0.
            if (Master.User.ID != 0)
            {
                try
                {
                    // A second matching row makes this throw, and the catch block then prunes the
                    // extra rows.
                    var existing = Master.MasterEntities.LogActivities.SingleOrDefault(l => l.UserID == Master.User.ID && l.DatabaseID == databaseID && l.Date == date);
                    
                    if (existing == null)
                    {
                        Master.MasterEntities.LogActivities.Add(new Entities.LogActivity { Date = date, UserID = Master.User.ID, DatabaseID = databaseID, Count = 1 });
                    }
                    else
                    {
                        // A row whose Count is null starts at 1 instead of being incremented.
                        if (existing.Count.HasValue)
                            existing.Count = existing.Count + 1;
                        else existing.Count = 1;
                    }

                    Master.MasterEntities.SaveChanges();
                }
                catch (Exception e)
                {
                    // Due to abstraction of context classes, this can cause cache conflicts when logging persistent user activity
                    // Log the error and carry on
                    ApplicationErrorLogger.LogException(e, "EXCEPTION");

                    // get the duplicates
                    var dupes = Master.MasterEntities.LogActivities.Where(l => l.UserID == Master.User.ID && l.DatabaseID == databaseID && l.Date == date);

                    // if we indeed have some
                    if (dupes.Count() > 1)
                    {
                        // remove all but the first one
                        Master.MasterEntities.LogActivities.RemoveRange(dupes.Where(l2 => l2.ID != dupes.Min(l => l.ID)));

                        // save changes
                        Master.MasterEntities.SaveChanges();
                    }
                }
            }

            try
            {
                // The user ID is passed without a null check for anonymous users, unlike the
                // dashboard path.
                MasterLogger.LogDatabaseUsage(Master.User.ID, databaseID, OrganisationProvider.Organisation.ID);
            }
            catch (Exception ex)
            {
                // Same fallback as the dashboard path, tagged with the database usage log type.
                MasterLogger.LogError(DatabaseUsageLog.LogType, ex.ToString(), JsonConvert.SerializeObject(new[] { new { DatabaseID = databaseID, UserID = Master?.User?.ID, OrganisationID = OrganisationProvider.Organisation?.ID } }));
            }
        }

        public void LogMapActivity(int databaseID, int geocodeRequestCount)
        {
            var date = Master.TodayForCurrentUser();
            // A user ID of 0 is stored as null, so anonymous map use from all callers shares one
            // row per database and day.
            var userID = Master.User.ID != 0 ? Master.User.ID : (int?)null;

            try
            {
                // Map counters share rows with database activity, because both are keyed by
                // DatabaseID, Date and UserID.
                var existing = Master.MasterEntities.LogActivities.SingleOrDefault(l => l.DatabaseID == databaseID && l.Date == date && l.UserID == userID);

                if (existing == null)
                {
                    // A new row starts with one map call and the geocode requests of that call.
                    var entity = new Entities.LogActivity { DatabaseID = databaseID, Date = date, GeocodeCount = geocodeRequestCount, MapCount = 1, UserID = userID };
                    Master.MasterEntities.LogActivities.Add(entity);
                }
                else
                {
                    // MapCount counts calls, while GeocodeCount sums requests. For example, calls
                    // with 3 and then 5 geocodes on one day give MapCount 2 and GeocodeCount 8.
                    existing.MapCount++;
                    existing.GeocodeCount += geocodeRequestCount;
                }

                Master.MasterEntities.SaveChanges();
            }
            catch (Exception e)
            {
                // Due to abstraction of context classes, this can cause cache conflicts when logging persistent user activity
                // Log the error and carry on
                ApplicationErrorLogger.LogException(e, "EXCEPTION");

                // get the duplicates
                var dupes = Master.MasterEntities.LogActivities.Where(l => l.DatabaseID == databaseID && l.Date == date && l.UserID == userID);

                // if we indeed have some
                if (dupes.Count() > 1)
                {
                    // remove all but the first one
                    Master.MasterEntities.LogActivities.RemoveRange(dupes.Where(l2 => l2.ID != dupes.Min(l => l.ID)));

                    // save changes
                    Master.MasterEntities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Turns the base-class validation messages into an exception with a report keyed by
        /// "LogActivity" and the model ID, so an empty message list passes silently.
        /// </summary>
        private void Validate(LogActivity model)
        {
            var messages = ValidateModel(model);

            if (messages.Any())
                throw new NotValidException(new Report("LogActivity", model.ID.ToString(), messages));
        }

        /// <summary>
        /// Activity type.
        /// </summary>
        public enum ActivityType
        {
            /// <summary>
            /// Database activity type.
            /// </summary>
            Database,
            /// <summary>
            /// Dashboard activity type.
            /// </summary>
            Dashboard
        }
    }
}
