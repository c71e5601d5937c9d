/*
 * Records that a user used a dashboard, carrying only the two ids as strings for MetricsLogger to
 * serialize.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class DashboardUsageLog : IOrganisationEventLog
	{
	    public static TypeEnum LogType = TypeEnum.DASHBOARD_USAGE;
	    public TypeEnum GetLogType()
	    {
	        return LogType;
	    }
	    public DashboardUsageLog(DashboardUsageLogStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// Both ids default to null, so new DashboardUsageLog() yields a structure whose two ids
		/// are null.
		/// </summary>
		public DashboardUsageLog(string dashboardId = null, string userId = null)
		{
			LogStructure = new DashboardUsageLogStructure
			{
                DashboardId = dashboardId, 
				UserId = userId
			};
		}

		public ILogStructure LogStructure { get; }

		public class DashboardUsageLogStructure : ILogStructure
		{
			public string DashboardId { get; set; }

			public string UserId { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
