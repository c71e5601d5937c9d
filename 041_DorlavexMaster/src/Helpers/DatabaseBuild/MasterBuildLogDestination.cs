/*
 * Records a database build as one row of [dbo].[LogBuild] for each entry saved. Most column values
 * come from the builder and the build result rather than from the entry itself. The entry supplies
 * only the error text and, for errors, a fallback end time. The build status is mapped to a log
 * status and stored as text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Logging.Destination;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

class MasterBuildLogDestination : ILogDestination<LogEntry>
{
	private readonly DatabaseBuilder _databaseBuilder;
	private readonly DatabaseBuildResult _buildResult;

	public MasterBuildLogDestination(DatabaseBuilder databaseBuilder, DatabaseBuildResult buildResult)
	{
		_databaseBuilder = databaseBuilder;
		_buildResult = buildResult;
	}

	public void Save(LogEntry logEntry)
	{
		// Error text is filled only for entries of type "ERROR". The exception message is
		// preferred. Otherwise Detail is used, with null or whitespace becoming an empty string.
		// All other types store an empty string.
		var errorDetails = string.Empty;
		if (logEntry.LogType == "ERROR")
		{
			errorDetails = logEntry.Exception != null
				? logEntry.Exception.GetMessage()
				: string.IsNullOrWhiteSpace(logEntry.Detail)
					? string.Empty
					: logEntry.Detail;
		}

		// A missing EndTime gives the default DateTimeOffset, whose UtcDateTime compares equal to
		// default(DateTime). For an ERROR entry in that case, the entry's own time is used as the
		// end time.
		var endTime = _buildResult.Timings.EndTime.GetValueOrDefault().UtcDateTime;
		if (logEntry.LogType == "ERROR" && endTime.Equals(default(DateTime)))
		{
			endTime = logEntry.LogDateTime;
		}

		// Missing timings become zero. Minutes and seconds are truncated by the int casts, so a
		// total of 125.9 minutes stores @time as 125. BuildReasons is stored as its integer value.
		_databaseBuilder.MasterDbConnection.ExecuteSqlCommand(
			$"INSERT INTO [dbo].[LogBuild]([StartTime],[EndTime],[Time],[DatabaseID],[Database],[MinDate],[MaxDate],[TransactionCount],[StreamCount],[DimensionCount],[Error],[VersionID],[Size],[FirstStreamMaxDate],[DatabaseType],[IndexType],[TriggerBuildFlags],[Status],[TopLevelDimensionCount],[DimensionLoadTimeSeconds],[StreamLoadTimeSeconds],[SummarisationTimeSeconds],[TotalBuildTimeSeconds],[BuildRequestType], [BuildViewsStrategy]) " +
			$"VALUES (@starttime, @endtime, @time, @databaseid, @database, @mindate, @maxdate, @trancount, @streamcount, @dimcount, @error, @versionID, @size, @firststreammaxdate, @databaseType, @IndexType, @triggerBuildFlags, @status, @topLevelDimensionCount,@dimensionLoadTimeSeconds, @streamLoadTimeSeconds, @summarisationTimeSeconds, @totalBuildTimeSeconds,@buildRequestType, @buildViewsStrategy);",
			new SqlParameter("@starttime", _buildResult.Timings.StartTime.GetValueOrDefault().UtcDateTime),
			new SqlParameter("@endtime", endTime),
			new SqlParameter("@time", (int)_buildResult.Timings.TotalBuildTime.GetValueOrDefault().TotalMinutes),
			new SqlParameter("@databaseid", _databaseBuilder.DatabaseID),
			new SqlParameter("@database", _databaseBuilder.DatabaseTitle),
			_buildResult.Statistics.MinDate.AsNullableSqlParameter("@mindate"),
			_buildResult.Statistics.MaxDate.AsNullableSqlParameter("@maxdate"),
			new SqlParameter("@trancount", _buildResult.Statistics.TransactionCount).ToNullable(),
			new SqlParameter("@streamcount", _buildResult.Statistics.StreamCount).ToNullable(),
			new SqlParameter("@dimcount", _buildResult.Statistics.DimensionCount).ToNullable(),
			new SqlParameter("@error", errorDetails),
			new SqlParameter("@versionID", _databaseBuilder.VersionID).ToNullable(),
			new SqlParameter("@size", _buildResult.Statistics.Size).ToNullable(),
			_buildResult.FirstStreamMaxDate.AsNullableSqlParameter("@firststreammaxdate"),
			new SqlParameter("@databaseType", _databaseBuilder.DatabaseType).ToNullable(),
			new SqlParameter("@indexType", _databaseBuilder.IndexType).ToNullable(),
			new SqlParameter("@triggerBuildFlags", (int)_databaseBuilder.BuildReasons),
			new SqlParameter("@status", LogBuildStatusFromBuildStatus(_buildResult.Status).ToString()),
			new SqlParameter("@topLevelDimensionCount", _buildResult.Statistics.TopLevelDimensionCount).ToNullable(),
			new SqlParameter("@dimensionLoadTimeSeconds", (int)_buildResult.Timings.DimensionLoadTime.GetValueOrDefault().TotalSeconds),
			new SqlParameter("@streamLoadTimeSeconds", (int)_buildResult.Timings.StreamLoadTime.GetValueOrDefault().TotalSeconds),
			new SqlParameter("@summarisationTimeSeconds", (int)_buildResult.Timings.SummarisationTime.GetValueOrDefault().TotalSeconds),
			new SqlParameter("@totalBuildTimeSeconds", (int)_buildResult.Timings.TotalBuildTime.GetValueOrDefault().TotalSeconds),
			new SqlParameter("@buildRequestType", _databaseBuilder.BuildRequestType.GetDescription()).ToNullable(),
			new SqlParameter("@buildViewsStrategy", _buildResult.BuildTrace.BuildViewsStrategy.Name).ToNullable()
		);
	}

	/// <summary>
	/// Failure and Cancelled both map to Failed. Any status not listed here maps to Unknown.
	/// </summary>
	private LogBuildStatus LogBuildStatusFromBuildStatus(BuildStatus buildStatus)
	{
		switch (buildStatus)
		{
			case BuildStatus.Success: return LogBuildStatus.Success;
			case BuildStatus.Verified: return LogBuildStatus.Verified;
			case BuildStatus.Failure:
			case BuildStatus.Cancelled: return LogBuildStatus.Failed;
			default: return LogBuildStatus.Unknown;
		}
	}

	public void SaveAll(ICollection<LogEntry> logEntries)
	{
		throw new NotImplementedException();
	}
}
