using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Project;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildSummaries : IBuildSummaries
    {
        public BuildSummaries(IEnumerable<int> databaseIds, IDbSet<EFDatabase> allDatabases, IDbSet<EFLogBuild> allBuildLogs)
        {
            // databaseIds is captured by the query and enumerated only when the query runs, so
            // later changes to it affect results.
            AllDatabases = allDatabases.Where(db => databaseIds.Contains(db.ID));
            AllBuildLogs = allBuildLogs;
        }

        private IQueryable<EFDatabase> AllDatabases { get; }

        private IQueryable<EFLogBuild> AllBuildLogs { get; }
    }

    public class BuildSummary
    {
        public int DatabaseId { get; set; }

        public int NumberBuildsForPeriod { get; set; }
        
        /// <summary>
        /// Starts at zero so totals can be added to it without a null check.
        /// </summary>
        public TimeSpan TotalBuildTimeForPeriod { get; set; } = TimeSpan.Zero;
    }
}
