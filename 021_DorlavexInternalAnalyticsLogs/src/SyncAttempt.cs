namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// The outcome of one sync of a source: timings, sizes, item counts and file part counts,
	/// all as text. The same structure also feeds the health-check metric.
	/// </summary>
	public class SyncAttempt : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.SYNC_ATTEMPT;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		public SyncAttempt(SyncAttemptStructure properties)
		{
			LogStructure = properties;
		}

		public ILogStructure LogStructure { get; }

		public class SyncAttemptStructure : ILogStructure
		{
			public string UserId { get; set; }

			public string SourceName { get; set; }

			public string ClientName { get; set; }

			public string ClientVersion { get; set; }

			public string Status { get; set; }

			public string TotalTime_ms { get; set; }

			public string TotalSizeOfSourceFiles_MB { get; set; }

			public string SourceTotalItemCount { get; set; }

			public string SourceSplitViewCount { get; set; }

			public string SourceBudgetItemCount { get; set; }

			public string SourceSnapshotCount { get; set; }

			public string SourceIncrementalCount { get; set; }

			/// <summary>
			/// A JSON object of process type name to count, such as {"Full":3}.
			/// </summary>
			public string SourceIncrementalProcessTypeCounts { get; set; }

			public string SourceViewCount { get; set; }

			public string AttemptedItemCount { get; set; }

			public string SuccessItemCount { get; set; }

			public string WarningItemCount { get; set; }

			public string FailedItemCount { get; set; }

			public string AttemptedItemsPartCount { get; set; }

			public string NewPartCount { get; set; }

			public string PatchedPartCount { get; set; }

			public string ReplacedPartCount { get; set; }

			public string FailedPatchCount { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
