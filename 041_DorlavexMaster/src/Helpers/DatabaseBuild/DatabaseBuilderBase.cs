/*
 * Holds the state shared by database builders. This includes the build request, the timing and
 * trace objects created per instance, and the status and warning flags that a concrete Execute
 * fills in. Accessors derived from the request expose the project and the database.
 * CalculateBuildStatistics gathers figures for the finished build on a best-effort basis, so a
 * failing query or size lookup leaves values unset or zero rather than failing the build.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Database;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Contexts.Query;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared;
using Shared.CQS;
using Shared.Extensions;
using Shared.GuidProvider;
using Shared.Sql.Connection;
using Shared.Time;
using System;
using System.Data;
using System.Linq;
using Dorlavex.FS.Models;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

internal abstract class DatabaseBuilderBase : IDatabaseBuilderBase
{
    protected readonly DatabaseBuildRequest BuildRequest;
    protected readonly DatabaseBuildTimings Timings;
    protected readonly DatabaseBuildTrace BuildTrace;

    protected DatabaseBuilderBase(DatabaseBuildRequest buildRequest, IClock clock)
    {
        BuildRequest = buildRequest;
        // Each builder gets its own timings on the supplied clock. This lets derived classes start
        // and end phases and report durations.
        Timings = new DatabaseBuildTimings(clock);
        BuildTrace = new DatabaseBuildTrace();
    }

    protected BuildStatus BuildStatus { get; set; }

    public abstract DatabaseBuildResult Execute();

    public DateTime? FirstStreamMaxDate { get; set; }

    protected bool HasDataWarnings { get; set; }

    protected bool HasRealTimeSyncItems { get; set; }

    public SummaryType IndexType => Project.GetBuildIndexType(BuildRequest.DatabaseFeatures);

    public int DatabaseID => BuildRequest.Database.ID;

    public Dorlavex.Master.Models.Project.Project Project => BuildRequest.Project;

    public int VersionID => BuildRequest.VersionID;

    /// <summary>
    /// Reads the earliest date, latest date and transaction total from the Streams table with a
    /// 300-second timeout. Each value is set only when it is not NULL, as happens when the table is
    /// empty. The stream and dimension counts come from the in-memory project. A failed size lookup
    /// falls back to zero.
    /// </summary>
    protected DatabaseBuildStatistics CalculateBuildStatistics(IWrappedSqlConnection dbConnection)
    {
        var stats = new DatabaseBuildStatistics();
        try
        {
            var datatable =
                dbConnection.DataTable("select MIN(MinDate), MAX(MaxDate), Sum(TransactionCount) from Streams",
                    TimeSpan.FromSeconds(300));
            if (datatable.Rows[0][0] != DBNull.Value)
            {
                stats.MinDate = (DateTime?)datatable.Rows[0][0];
            }

            if (datatable.Rows[0][1] != DBNull.Value)
            {
                stats.MaxDate = (DateTime?)datatable.Rows[0][1];
            }

            if (datatable.Rows[0][2] != DBNull.Value)
            {
                stats.TransactionCount = (int)datatable.Rows[0][2];
            }
        }
        catch
        {
            //lets not bother filling them in if the above should throw exceptions for whatever reason
        }

        stats.StreamCount = Project.Streams.Count;
        stats.DimensionCount = Project.Dimensions.Count;
        // Counts only dimensions whose IsParent is true.
        stats.TopLevelDimensionCount = Project.Dimensions.Count(d => d.IsParent);

        try
        {
            stats.Size = Utilities.GetDatabaseSize(dbConnection);
        }
        catch
        {
            //stats calculation is a nice to have - return zero instead of failing the whole build
            stats.Size = decimal.Zero;
        }

        return stats;
    }
}
