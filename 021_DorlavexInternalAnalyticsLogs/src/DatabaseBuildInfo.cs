/*
 * Records one database build as an analytics log entry whose fields are all strings. A caller
 * either fills a DatabaseBuildInfoStructure itself or calls the long constructor with named
 * arguments, which copies each argument into the same-named property. Either way, the structure is
 * fixed in LogStructure at construction. GetLogType reports the shared DATABASE_BUILD_INFO type,
 * and PayloadToString hands the stored structure to MetricsLogger for serialising.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// One database build: timings, outcome, sizes, quanta table metrics and the database's
	/// query count for each hour of the day. Parameters are positional, in this order.
	/// </summary>
	public class DatabaseBuildInfo : IOrganisationEventLog
	{
		/// <summary>
		/// Static and shared by every instance; GetLogType reads it at call time, so all build
		/// entries report the same type.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.DATABASE_BUILD_INFO;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		/// <summary>
		/// Keeps the given structure object itself, not a copy, so changes the caller makes to it
		/// afterwards show up in the payload.
		/// </summary>
		public DatabaseBuildInfo(DatabaseBuildInfoStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// All 67 parameters default to null, so a call sets only what it names: new
		/// DatabaseBuildInfo(databaseId: "42", status: "Succeeded") leaves the other 65 properties
		/// null. A call with no arguments picks this overload and yields a structure of nulls.
		/// </summary>
		public DatabaseBuildInfo(string databaseId = null, string databaseName = null, string databaseHostName = null, string buildJobId = null, string startTime = null, string endTime = null, string duration = null, string dimensionLoadDuration = null, string streamLoadDuration = null, string dataLoadDuration = null, string summarisationDuration = null, string viewsWereMaterialised = null, string status = null, string lastActivity = null, string minDate = null, string maxDate = null, string buildSchedule = null, string nextRun = null, string databaseSize = null, string firstStreamMaxDate = null, string buildType = null, string indexingType = null, string designVersion = null, string dimensionCount = null, string topLevelDimensionCount = null, string dimensionDataCounts = null, string buildReasons = null, string isSkipped = null, string isSuspended = null, string isCancelled = null, string isSuccessful = null, string isFailed = null, string errorMessage = null, string hasDataWarnings = null, string quantaRows = null, string quantaSize = null, string quantaBRows = null, string quantaBSize = null, string organisationName = null, string nextGenFeatureFlag = null, string swapMethod = null, string lastBuildTime = null, string queryCount = null, string hour0 = null, string hour1 = null, string hour2 = null, string hour3 = null, string hour4 = null, string hour5 = null, string hour6 = null, string hour7 = null, string hour8 = null, string hour9 = null, string hour10 = null, string hour11 = null, string hour12 = null, string hour13 = null, string hour14 = null, string hour15 = null, string hour16 = null, string hour17 = null, string hour18 = null, string hour19 = null, string hour20 = null, string hour21 = null, string hour22 = null, string hour23 = null)
		{
			// Each argument goes into the property of the same name, in parameter order. Adding a
			// field therefore needs a parameter, a line here and a property on the structure.
			LogStructure = new DatabaseBuildInfoStructure
			{
				DatabaseId = databaseId,
				DatabaseName = databaseName,
				DatabaseHostName = databaseHostName,
				BuildJobId = buildJobId,
				StartTime = startTime,
				EndTime = endTime,
				Duration = duration,
				DimensionLoadDuration = dimensionLoadDuration,
				StreamLoadDuration = streamLoadDuration,
				DataLoadDuration = dataLoadDuration,
				SummarisationDuration = summarisationDuration,
				ViewsWereMaterialised = viewsWereMaterialised,
				Status = status,
				LastActivity = lastActivity,
				MinDate = minDate,
				MaxDate = maxDate,
				BuildSchedule = buildSchedule,
				NextRun = nextRun,
				DatabaseSize = databaseSize,
				FirstStreamMaxDate = firstStreamMaxDate,
				BuildType = buildType,
				IndexingType = indexingType,
				DesignVersion = designVersion,
				DimensionCount = dimensionCount,
				TopLevelDimensionCount = topLevelDimensionCount,
				DimensionDataCounts = dimensionDataCounts,
				BuildReasons = buildReasons,
				IsSkipped = isSkipped,
				IsSuspended = isSuspended,
				IsCancelled = isCancelled,
				IsSuccessful = isSuccessful,
				IsFailed = isFailed,
				ErrorMessage = errorMessage,
				HasDataWarnings = hasDataWarnings,
				QuantaRows = quantaRows,
				QuantaSize = quantaSize,
				QuantaBRows = quantaBRows,
				QuantaBSize = quantaBSize,
				OrganisationName = organisationName,
				NextGenFeatureFlag = nextGenFeatureFlag,
				SwapMethod = swapMethod,
				LastBuildTime = lastBuildTime,
				QueryCount = queryCount,
				Hour0 = hour0,
				Hour1 = hour1,
				Hour2 = hour2,
				Hour3 = hour3,
				Hour4 = hour4,
				Hour5 = hour5,
				Hour6 = hour6,
				Hour7 = hour7,
				Hour8 = hour8,
				Hour9 = hour9,
				Hour10 = hour10,
				Hour11 = hour11,
				Hour12 = hour12,
				Hour13 = hour13,
				Hour14 = hour14,
				Hour15 = hour15,
				Hour16 = hour16,
				Hour17 = hour17,
				Hour18 = hour18,
				Hour19 = hour19,
				Hour20 = hour20,
				Hour21 = hour21,
				Hour22 = hour22,
				Hour23 = hour23
			};
		}

		/// <summary>
		/// Set only by the constructors and typed as the interface, so code that reads a build
		/// field must cast to DatabaseBuildInfoStructure.
		/// </summary>
		public ILogStructure LogStructure { get; }

		/// <summary>
		/// Every property is a settable string with no checks. Numbers, dates, durations and flags
		/// arrive already formatted by the caller and are stored as given, including null.
		/// </summary>
		public class DatabaseBuildInfoStructure : ILogStructure
		{
			public string DatabaseId { get; set; }

			public string DatabaseName { get; set; }

			public string DatabaseHostName { get; set; }

			public string BuildJobId { get; set; }

			public string StartTime { get; set; }

			public string EndTime { get; set; }

			/// <summary>
			/// Duration and the four phase durations after it are separate strings; nothing here
			/// adds the phases up or compares them with Duration.
			/// </summary>
			public string Duration { get; set; }

			public string DimensionLoadDuration { get; set; }

			public string StreamLoadDuration { get; set; }

			public string DataLoadDuration { get; set; }

			public string SummarisationDuration { get; set; }

			public string ViewsWereMaterialised { get; set; }

			public string Status { get; set; }

			public string LastActivity { get; set; }

			public string MinDate { get; set; }

			public string MaxDate { get; set; }

			public string BuildSchedule { get; set; }

			public string NextRun { get; set; }

			public string DatabaseSize { get; set; }

			public string FirstStreamMaxDate { get; set; }

			public string BuildType { get; set; }

			public string IndexingType { get; set; }

			public string DesignVersion { get; set; }

			public string DimensionCount { get; set; }

			public string TopLevelDimensionCount { get; set; }

			public string DimensionDataCounts { get; set; }

			public string BuildReasons { get; set; }

			/// <summary>
			/// IsSkipped through IsFailed are five independent flags held as text; nothing in this
			/// class keeps them consistent with each other or with Status.
			/// </summary>
			public string IsSkipped { get; set; }

			public string IsSuspended { get; set; }

			public string IsCancelled { get; set; }

			public string IsSuccessful { get; set; }

			public string IsFailed { get; set; }

			public string ErrorMessage { get; set; }

			public string HasDataWarnings { get; set; }

			/// <summary>
			/// QuantaRows and QuantaSize pair with QuantaBRows and QuantaBSize below, giving one
			/// row count and one size for each quanta table.
			/// </summary>
			public string QuantaRows { get; set; }

			public string QuantaSize { get; set; }

			public string QuantaBRows { get; set; }

			public string QuantaBSize { get; set; }

			public string OrganisationName { get; set; }

			public string NextGenFeatureFlag { get; set; }

			/// <summary>
			/// How the built database replaced the live one; MasterLogger passes null.
			/// </summary>
			public string SwapMethod { get; set; }

			public string LastBuildTime { get; set; }

			/// <summary>
			/// QueryCount is its own value; the 24 hour fields after it are not summed into it
			/// here.
			/// </summary>
			public string QueryCount { get; set; }

			/// <summary>
			/// Hour0 to Hour23 map by index to the parameters hour0 to hour23, so hour7 fills
			/// Hour7; each holds one hour-of-day slot.
			/// </summary>
			public string Hour0 { get; set; }

			public string Hour1 { get; set; }

			public string Hour2 { get; set; }

			public string Hour3 { get; set; }

			public string Hour4 { get; set; }

			public string Hour5 { get; set; }

			public string Hour6 { get; set; }

			public string Hour7 { get; set; }

			public string Hour8 { get; set; }

			public string Hour9 { get; set; }

			public string Hour10 { get; set; }

			public string Hour11 { get; set; }

			public string Hour12 { get; set; }

			public string Hour13 { get; set; }

			public string Hour14 { get; set; }

			public string Hour15 { get; set; }

			public string Hour16 { get; set; }

			public string Hour17 { get; set; }

			public string Hour18 { get; set; }

			public string Hour19 { get; set; }

			public string Hour20 { get; set; }

			public string Hour21 { get; set; }

			public string Hour22 { get; set; }

			public string Hour23 { get; set; }
		}

		/// <summary>
		/// Passes the structure stored at construction to MetricsLogger, so the payload shows that
		/// object's property values at the moment of this call.
		/// </summary>
		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
