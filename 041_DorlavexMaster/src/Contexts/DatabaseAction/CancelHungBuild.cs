/*
 * Marks a hung build as failed. It clears the build job ID and the cancellation request, sets
 * Status to "Failed" and, when the schedule runs on sync, sets NextRun to now. It also adds a
 * failed EFLogBuild entry with a fixed error message. It only changes tracked entities, so the
 * caller must save the context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.DatabaseAction
{
    public class CancelHungBuild
    {
        public CancelHungBuild(DbSet<EFDatabase> databases, DbSet<EFLogBuild> logBuilds)
        {
            Databases = databases;
            LogBuilds = logBuilds;
        }

        private DbSet<EFDatabase> Databases { get; }
        private DbSet<EFLogBuild> LogBuilds { get; }

        public void Do(int databaseID)
        {
            // Single throws when no database has this ID.
            var database = Databases.Single(db => db.ID == databaseID);
            database.BuildJobCancellationRequested = null;
            database.BuildJobID = null;
            database.Status = "Failed";

            SetNextRun(database);
            CreateErrorBuildLog(database);
        }

        private static void SetNextRun(EFDatabase database)
        {
            var buildSchedule = BuildSchedule.FromJson(database.BuildScheduleJSON);
            // A schedule that FromJson returns as null leaves NextRun unchanged.
            if (buildSchedule != null && BuildSchedule.Frequencies.IsOnSync(buildSchedule.Frequency))
            {
                database.NextRun = DateTime.UtcNow;
            }
        }

        private void CreateErrorBuildLog(EFDatabase database)
        {
            const string buildCanceledByHungBuildTask = "Background process has aborted.";

            // StartTime and EndTime come from two separate DateTime.UtcNow reads, and the log
            // records no request type or view strategy.
            LogBuilds.Add(new EFLogBuild
            {
                Database = database.DisplayName,
                DatabaseID = database.ID,
                Error = buildCanceledByHungBuildTask,
                StartTime = DateTime.UtcNow,
                EndTime = DateTime.UtcNow,
                Status = LogBuildStatus.Failed.ToString(),
                BuildRequestType = null, 
                BuildViewsStrategy = null
            });
        }
    }
}
