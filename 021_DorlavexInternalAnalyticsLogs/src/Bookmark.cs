/*
 * Logs a bookmark action with the entity type, total bookmark count and the client's device, OS,
 * browser, subdomain and user, as a string-only structure serialized to JSON.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class Bookmark : IOrganisationEventLog
	{
		/// <summary>
		/// Shared by all instances; GetLogType returns it unchanged.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.BOOKMARK;
	    public TypeEnum GetLogType()
	    {
	        return LogType;
	    }
        public Bookmark(BookmarkStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// TotalBookmarkCount is taken as a string, so a count of 3 must arrive as "3"; every
        /// argument defaults to null and unset ones stay null.
        /// </summary>
        public Bookmark(string entityType = null, string totalBookmarkCount = null, string action = null, string device = null, string os = null, string browser = null, string subdomain = null, string userId = null)
		{
			LogStructure = new BookmarkStructure
			{
				EntityType = entityType,
				TotalBookmarkCount = totalBookmarkCount,
				Action = action,
				Device = device,
				Os = os,
				Browser = browser,
				Subdomain = subdomain,
				UserId = userId 
			};
		}

		public ILogStructure LogStructure { get; }

		public class BookmarkStructure : ILogStructure
		{
			public string EntityType { get; set; }

			public string TotalBookmarkCount { get; set; }

			public string Action { get; set; }

			public string Device { get; set; }

			public string Os { get; set; }

			public string Browser { get; set; }

			public string Subdomain { get; set; }

			public string UserId { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
