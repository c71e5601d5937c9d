/*
 * Records that a user used a database, holding just the database id and user id as strings for
 * JSON serialization.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class DatabaseUsageLog : IOrganisationEventLog
	{
	    public static TypeEnum LogType = TypeEnum.DATABASE_USAGE;
	    public TypeEnum GetLogType()
	    {
	        return LogType;
	    }
	    /// <summary>
	    /// Stores the structure by reference; a later change to DatabaseId shows up in the next
	    /// PayloadToString.
	    /// </summary>
	    public DatabaseUsageLog(DatabaseUsageLogStructure properties)
		{
			LogStructure = properties;
		}
		public DatabaseUsageLog(string databaseId = null, string userId = null)
		{
			LogStructure = new DatabaseUsageLogStructure
			{
                DatabaseId = databaseId, 
				UserId = userId
			};
		}

		public ILogStructure LogStructure { get; }

		public class DatabaseUsageLogStructure : ILogStructure
		{
			public string DatabaseId { get; set; }

			public string UserId { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
