/*
 * Logs a sync item save or delete as an organisation event log of type SYNC_ITEM. A caller either
 * supplies a ready SyncItemStructure or passes named string arguments, which the second
 * constructor copies into a new structure. Either way the structure sits behind the read-only
 * LogStructure, and PayloadToString passes it to MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// A sync item as it was saved or deleted, with the client metadata of where its data comes from.
	/// </summary>
	public class SyncItem : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.SYNC_ITEM;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		/// <summary>
		/// Keeps the given structure by reference without copying it, so edits made to it
		/// afterwards change what PayloadToString sees.
		/// </summary>
		public SyncItem(SyncItemStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// Each parameter maps one to one onto the property of the same name and defaults to null.
		/// For example, an item logged without sql leaves Sql null.
		/// </summary>
		public SyncItem(string sourceId = null, string itemId = null, string name = null, string userId = null, string type = null, string incrementalProcessType = null, string looksLikeBudgetData = null, string snapshotPeriod = null, string isRealTime = null, string isSplitView = null, string isView = null, string sql = null, string isDisabled = null, string isDeleted = null, string databaseDriver = null, string databaseType = null, string delimiter = null, string fileExtension = null, string isDesignerUpload = null, string isFromDatabase = null, string isFromDirectory = null, string clientMetadataType = null)
		{
			LogStructure = new SyncItemStructure
			{
				SourceId = sourceId,
				ItemId = itemId,
				Name = name,
				UserId = userId,
				Type = type,
				IncrementalProcessType = incrementalProcessType,
				LooksLikeBudgetData = looksLikeBudgetData,
				SnapshotPeriod = snapshotPeriod,
				IsRealTime = isRealTime,
				IsSplitView = isSplitView,
				IsView = isView,
				Sql = sql,
				IsDisabled = isDisabled,
				IsDeleted = isDeleted,
				DatabaseDriver = databaseDriver,
				DatabaseType = databaseType,
				Delimiter = delimiter,
				FileExtension = fileExtension,
				IsDesignerUpload = isDesignerUpload,
				IsFromDatabase = isFromDatabase,
				IsFromDirectory = isFromDirectory,
				ClientMetadataType = clientMetadataType
			};
		}

		/// <summary>
		/// Only the constructors set this property. It is typed as the interface, so
		/// MetricsLogger.PayloadToString receives the structure through ILogStructure.
		/// </summary>
		public ILogStructure LogStructure { get; }

		/// <summary>
		/// Flags such as IsDeleted and IsFromDatabase are strings, not booleans, so their text is
		/// whatever the caller wrote.
		/// </summary>
		public class SyncItemStructure : ILogStructure
		{
			public string SourceId { get; set; }

			public string ItemId { get; set; }

			public string Name { get; set; }

			public string UserId { get; set; }

			public string Type { get; set; }

			public string IncrementalProcessType { get; set; }

			public string LooksLikeBudgetData { get; set; }

			public string SnapshotPeriod { get; set; }

			public string IsRealTime { get; set; }

			public string IsSplitView { get; set; }

			public string IsView { get; set; }

			public string Sql { get; set; }

			public string IsDisabled { get; set; }

			public string IsDeleted { get; set; }

			public string DatabaseDriver { get; set; }

			public string DatabaseType { get; set; }

			public string Delimiter { get; set; }

			public string FileExtension { get; set; }

			public string IsDesignerUpload { get; set; }

			public string IsFromDatabase { get; set; }

			public string IsFromDirectory { get; set; }

			public string ClientMetadataType { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
