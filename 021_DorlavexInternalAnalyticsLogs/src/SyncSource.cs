/*
 * Logs a sync source save or delete as a SYNC_SOURCE organisation event. The constructors fill a
 * SyncSourceStructure, which is held in LogStructure, and PayloadToString turns it into text
 * through MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// A sync source as it was saved or deleted.
	/// </summary>
	public class SyncSource : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.SYNC_SOURCE;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		public SyncSource(SyncSourceStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// Arguments default to null and copy straight into the matching properties. Flags such as
		/// IsLocked and IsDeleted stay text, so the caller must format them first.
		/// </summary>
		public SyncSource(string sourceId = null, string name = null, string displayName = null, string userId = null, string owners = null, string type = null, string isLocked = null, string isPersonal = null, string clientName = null, string clientVersion = null, string isDeleted = null)
		{
			LogStructure = new SyncSourceStructure
			{
				SourceId = sourceId,
				Name = name,
				DisplayName = displayName,
				UserId = userId,
				Owners = owners,
				Type = type,
				IsLocked = isLocked,
				IsPersonal = isPersonal,
				ClientName = clientName,
				ClientVersion = clientVersion,
				IsDeleted = isDeleted
			};
		}

		public ILogStructure LogStructure { get; }

		public class SyncSourceStructure : ILogStructure
		{
			public string SourceId { get; set; }

			public string Name { get; set; }

			public string DisplayName { get; set; }

			public string UserId { get; set; }

			public string Owners { get; set; }

			public string Type { get; set; }

			public string IsLocked { get; set; }

			public string IsPersonal { get; set; }

			public string ClientName { get; set; }

			public string ClientVersion { get; set; }

			public string IsDeleted { get; set; }
		}

		/// <summary>
		/// Returns whatever MetricsLogger.PayloadToString produces for the structure; this class
		/// adds nothing to it.
		/// </summary>
		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
