/*
 * Prunes old content under each tenant's sync and temp file locations, as Hangfire jobs on the
 * foxtrot queue. Schedule enqueues one DoMaintenance job per organisation. Each job opens an
 * AppContext for its subdomain to find the two locations, then hands each one to DirectoryCleaner
 * with a seven-day cutoff.
 */
using Hangfire;
using Dorlavex.Branding;
using Dorlavex.Models.Master;
using Shared.App;
using Shared.App.Session;
using Shared.IO;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorlavex.Hangfire
{
    public class Maintenance : Base
    {
        public Maintenance(IJobHelper jobHelper)
        {
            JobHelper = jobHelper;
        }

        private IJobHelper JobHelper { get; }

        [Queue("foxtrot")]
        public void DoMaintenance(string subdomain)
        {
            using (var context = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
            {
                string syncRoot = context.GetSyncFilesLocation();
                DeleteEmptySubDirectories(syncRoot);

                string tempRoot = context.GetTempFilesLocation();
                DeleteEmptySubDirectories(tempRoot);
            }
            
        }

        [Queue("foxtrot")]
        public void Schedule()
        {
            try
            {
                // Only locked organisations are left out; disabled and frozen ones still get
                // maintenance, and JobHelper always excludes deleted ones.
                List<JobHelper.HangfireOrganisation> organisations = JobHelper.GetHangfireOrganisations(true, false, false);

                foreach (JobHelper.HangfireOrganisation org in organisations)
                {
                    BackgroundJob.Enqueue(() => DoMaintenance(org.Subdomain));
                }
            }
            catch (Exception ex)
            {
                Cloudy.LogException(ex, null, "Hangfire.Maintenance", "Exception scheduling maintenance.");
            }
        }

        /// <summary>
        /// Despite the name, contents are deleted as well as child directories; a path that does
        /// not exist is skipped.
        /// </summary>
        private void DeleteEmptySubDirectories(string directoryPath)
        {
            var directory = new DirectoryInfo(directoryPath);

            if (!directory.Exists)
            {
                return;
            }

            TimeSpan olderThan = TimeSpan.FromDays(7);
            var directoryCleaner = new DirectoryCleaner();
            // The cutoff is seven days before the current UTC time: a run at time T passes T minus
            // seven days as olderThan.
            directoryCleaner.Clean(directory, deleteChildDirs: true, deleteContents: true, olderThan: DateTime.UtcNow.Subtract(olderThan));
        }
    }
}
