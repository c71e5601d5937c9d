/*
 * Writes one structured log line summarising a finished database build, then passes the same
 * figures to MasterLogger.LogDatabaseBuild. LogDatabaseBuildResult derives status flags, the
 * duration and the summed dimension entity count from a DatabaseBuildInfoLoggerData object. Only
 * for successful builds does it open a connection to the built database to read row counts and
 * sizes of its Quanta and QuantaB tables. Metric collection does not throw to the caller: a
 * failure is logged as a warning and replaced by DatabaseQuantaTableMetrics.None. Values are
 * computed once here and given to both loggers, so the two records agree.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using NLog;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Infrastructure;
using Dorlavex.Master.Loggers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Settings.TypedValues;
using Shared.Extensions;
using Shared.Sql.Connection;
using Shared.Time;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
	internal class DatabaseBuildInfoLogger
	{
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Expects data and its DatabaseBuildResult, Timings, DatabaseEntity, Dimensions and Usage
		/// to be non-null. Statistics may be null, and its fields then log as null.
		/// </summary>
		public static void LogDatabaseBuildResult(DatabaseBuildInfoLoggerData data, IAnyDbConnectionFactory anyDbConnectionFactory)
		{
			// A missing total build time becomes TimeSpan.Zero, so the log shows 0.0000 instead of
			// failing. For example, 83.25 s is written as 83.2500 by the F4 format below.
			var duration = data.DatabaseBuildResult.Timings.TotalBuildTime.GetValueOrDefault().TotalSeconds;
			// Each flag compares the same Status with a different value, so at most one of them is
			// true. A status outside these four leaves all of them false.
			var isCancelled = data.DatabaseBuildResult.Status == BuildStatus.Cancelled;
			var isSuccessful = data.DatabaseBuildResult.Status == BuildStatus.Success;
			var isVerified = data.DatabaseBuildResult.Status == BuildStatus.Verified;
			var isSuspended = data.DatabaseBuildResult.Status == BuildStatus.Suspended;
			// Because isSuccessful is passed here, cancelled, verified and suspended builds never
			// open a connection and log the None metrics.
			var quantaTableMetrics = CollectQuantaTableMetrics(
				connectionFactory: anyDbConnectionFactory,
				databaseName: data.DatabaseEntity.Name,
				isBuildSuccessful: isSuccessful);
			// Sums EntityCount across the dimensions, and an empty sequence gives 0. For example,
			// dimensions with 120 and 30 entities give 150.
			var totalDimensionEntityCount = data.Dimensions.Count() > 0 ? data.Dimensions.Select(d => d.EntityCount).Sum() : 0;

			// The server name is logged as DatabaseHostName and given to MasterLogger as
			// serverName; a null name becomes an empty string.
			var embeddableResourcePath = data.SqlServerNameAndVersion.ServerName ?? string.Empty;
			var buildReasons = data.TriggerBuildFlags.ToString();

			// The template holds 57 placeholders, {0} to {56}, filled by position from the
			// arguments below, so adding or moving a field means changing both the text and the
			// argument order. The IsSkipped slot ({17}) receives isVerified, and hour0 to hour23
			// take Usage.Hour0 to Usage.Hour23. Null dates are passed as a null string, so the
			// line does not show a formatted default date.
			Logger.Info("DatabaseBuildInfo[StartTime = {0}, Duration = {1}, DatabaseId = {2}, QuantaRows = {3}, QuantaSize = {4}, QuantaBRows = {5}, QuantaBSize = {6}, BuildType = {7}, DesignVersion = {8}, IsCancelled = {9}, IsSuccessful = {10}, OrganisationId = {11}, DatabaseName = {12}, DatabaseHostName = {13}, DimensionCount = {14}, TopLevelDimensionCount = {15}, DimensionDataCounts = {16}, IsSkipped = {17}, BuildReasons = [{18}], DatabaseSize = {19}, LastActivity = {20}, MinDate = {21}, MaxDate = {22}, OrganisationName = {23}, IndexingType = {24}, DimensionLoadDuration = {25}, StreamLoadDuration = {26}, DataLoadDuration = {27}, SummarisationDuration = {28}, NextGenFeatureFlag = {29}, isSuspended = {30}, queryCount={31}, lastBuildTime={32}, hour0={33}, hour1={34}, hour2={35}, hour3={36}, hour4={37}, hour5={38}, hour6={39}, hour7={40}, hour8={41}, hour9={42}, "
                + "hour10={43}, hour11={44}, hour12={45}, hour13={46}, hour14={47}, hour15={48}, hour16={49}, hour17={50}, hour18={51}, hour19={52}, hour20={53}, hour21={54}, hour22={55}, hour23={56}]",
				data.DatabaseBuildResult.Timings.StartTime.GetValueOrDefault().UtcDateTime.ToIso8601DateTimeString(),
				duration.ToString("F4"),
				data.DatabaseEntity.ID,
				quantaTableMetrics.QuantaRows,
				quantaTableMetrics.QuantaSize,
				quantaTableMetrics.QuantaBRows,
				quantaTableMetrics.QuantaBSize,
				data.DatabaseBuildRequestType,
				data.DatabaseBuildResult.DesignVersion,
				isCancelled,
				isSuccessful,
				data.OrganisationID,
				data.DatabaseEntity.DisplayName,
				embeddableResourcePath,
				data.DatabaseBuildResult.Statistics?.DimensionCount,
				data.DatabaseBuildResult.Statistics?.TopLevelDimensionCount,
				totalDimensionEntityCount,
				isVerified,
				buildReasons,
				data.DatabaseBuildResult.SizeInMB,
				data.LastActivityDate.HasValue
					? data.LastActivityDate.GetValueOrDefault().ToIso8601DateTimeString()
					: (string) null,
				data.DatabaseBuildResult.Statistics?.MinDate.HasValue == true
					? data.DatabaseBuildResult.Statistics?.MinDate.GetValueOrDefault().ToIso8601DateTimeString()
					: (string) null,
				data.DatabaseBuildResult.Statistics?.MaxDate.HasValue == true
					? data.DatabaseBuildResult.Statistics?.MaxDate.GetValueOrDefault().ToIso8601DateTimeString()
					: (string) null,
				data.OrganisationName,
				data.IndexingType,
				data.DatabaseBuildResult.Timings.DimensionLoadTime.FormatSecondsOrDefault("F4"),
				data.DatabaseBuildResult.Timings.StreamLoadTime.FormatSecondsOrDefault("F4"),
				data.DatabaseBuildResult.Timings.TotalDataLoadTime.FormatSecondsOrDefault("F4"),
				data.DatabaseBuildResult.Timings.SummarisationTime.FormatSecondsOrDefault("F4"),
				data.NextGenFeatureFlag.ToString(),
				isSuspended,
				data.Usage.QueryCount,
				data.PreviousBuiltTime.HasValue
					? data.PreviousBuiltTime.GetValueOrDefault().ToIso8601DateTimeString()
					: (string) null,
				data.Usage.Hour0,
				data.Usage.Hour1,
				data.Usage.Hour2,
				data.Usage.Hour3,
				data.Usage.Hour4,
				data.Usage.Hour5,
				data.Usage.Hour6,
				data.Usage.Hour7,
				data.Usage.Hour8,
				data.Usage.Hour9,
				data.Usage.Hour10,
				data.Usage.Hour11,
				data.Usage.Hour12,
				data.Usage.Hour13,
				data.Usage.Hour14,
				data.Usage.Hour15,
				data.Usage.Hour16,
				data.Usage.Hour17,
				data.Usage.Hour18,
				data.Usage.Hour19,
				data.Usage.Hour20,
				data.Usage.Hour21,
				data.Usage.Hour22,
				data.Usage.Hour23);

			// Receives the values computed above, so the structured record matches the text log
			// line.
			MasterLogger.LogDatabaseBuild(
				data: data,
				serverName: embeddableResourcePath,
				duration: duration,
				totalDimensionEntityCount: totalDimensionEntityCount,
				isVerified: isVerified,
				isSuspended: isSuspended,
				isCancelled: isCancelled,
				isSuccessful: isSuccessful,
				quantaMetrics: quantaTableMetrics);
		}

		/// <summary>
		/// Reads catalog views of the named database for tables called Quanta and QuantaB. Size is
		/// the total allocated 8 KB pages converted to MB: 1280 pages give 1280*8/1024 = 10.0. A
		/// table missing from the database leaves its fields as the DatabaseQuantaTableMetrics
		/// constructor sets them.
		/// </summary>
		private static DatabaseQuantaTableMetrics CollectQuantaTableMetrics(
			IAnyDbConnectionFactory connectionFactory,
			string databaseName,
			bool isBuildSuccessful)
		{
			if (!isBuildSuccessful)
			{
				return DatabaseQuantaTableMetrics.None;
			}

			var quantaTableMetrics = new DatabaseQuantaTableMetrics();
			try
			{
				using (var sqlConnection = connectionFactory.CreateSqlConnection(databaseName))
				{
					// The nolock hints read the catalog views without waiting on locks held by
					// other sessions. Grouping by name and row count gives one row per distinct
					// partition row count, so a table whose partitions differ produces several
					// rows, and the loop keeps the last one read.
					var quantaSizeresult = sqlConnection.DataTable(
						@"
						select
							o.name as 'TableName',
							p.rows as 'RowCount',
							convert(decimal(12, 1), sum(a.total_pages) * 8 / 1024.) as 'SizeMB'
								from sys.objects o(nolock)
								inner join
									sys.partitions p(nolock) on p.object_id = o.object_id
								inner join
									sys.allocation_units a(nolock) on p.partition_id = a.container_id
						where
							o.name in ('Quanta', 'QuantaB')
						group by o.name, p.rows
					");

					foreach (DataRow row in quantaSizeresult.Rows)
					{
						var tableName = (string) row["TableName"];
						// The casts depend on the column types the query yields, bigint rows and
						// decimal(12,1) size; any other type throws, and the catch turns that into
						// None.
						var rowCount = (long) row["RowCount"];
						var rowSize = (decimal) row["SizeMB"];

						switch (tableName)
						{
							case "Quanta":
								quantaTableMetrics.QuantaRows = rowCount;
								quantaTableMetrics.QuantaSize = rowSize;
								break;

							case "QuantaB":
								quantaTableMetrics.QuantaBRows = rowCount;
								quantaTableMetrics.QuantaBSize = rowSize;
								break;

							// An unexpected table name discards metrics already gathered and
							// returns None, not partial values.
							default:
								return DatabaseQuantaTableMetrics.None;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Connection, query and cast failures are only logged as warnings, so the build
				// log line is still written.
				Logger.Warn(ex, "Unable to obtain Quanta and QuantaB metrics.");
				return DatabaseQuantaTableMetrics.None;
			}

			return quantaTableMetrics;
		}
	}

	/// <summary>
	/// Filled by the caller with every value LogDatabaseBuildResult reads; the whole object is also
	/// passed on to MasterLogger.LogDatabaseBuild.
	/// </summary>
	internal class DatabaseBuildInfoLoggerData
	{
        public DatabaseBuildRequestType DatabaseBuildRequestType
        {
            get;
            set;
        }
        public DatabaseBuildResult DatabaseBuildResult
        {
            get;
            set;
        }
        public EFDatabase DatabaseEntity
        {
            get;
            set;
        }
        public System.Collections.Generic.IEnumerable<Dimension> Dimensions
        {
            get;
            set;
        }
        public SummaryType IndexingType
        {
            get;
            set;
        }
        public System.DateTime? LastActivityDate
        {
            get;
            set;
        }
        public SqlServerNameAndVersion SqlServerNameAndVersion
        {
            get;
            set;
        }
        public System.DateTime? MaxDate
        {
            get;
            set;
        }
        public System.DateTime? MinDate
        {
            get;
            set;
        }
        public System.TimeSpan? NextGenDuration
        {
            get;
            set;
        }
        public NextGenETLSettingValue NextGenFeatureFlag
        {
            get;
            set;
        }
        public System.Guid OrganisationID
        {
            get;
            set;
        }
        public string OrganisationName
        {
            get;
            set;
        }
        public TriggerBuildFlagsEnum TriggerBuildFlags
        {
            get;
            set;
        }
        public EFDatabaseUsage Usage
        {
            get;
            set;
        }
        public DateTime? PreviousBuiltTime
        {
            get;
            set;
        }
    }
}
