/*
 * Links a dashboard id and name to an account and a per-account id with a deleted flag, as a
 * string-only analytics event serialized to JSON on demand.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class DashboardIdLog : IOrganisationEventLog
	{
        public static TypeEnum LogType = TypeEnum.DASHBOARD_IDS;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public DashboardIdLog(DashboardIdLogStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// IsDeleted is a string, so callers choose its text form, for example "true" or "1"; the
        /// constructor stores whatever it gets, null included.
        /// </summary>
        public DashboardIdLog(string dashboardId = null, string dashboardName = null, string accountId = null, string perAccountId = null, string isDeleted = null)
		{
			LogStructure = new DashboardIdLogStructure
			{
				DashboardId = dashboardId,
				DashboardName = dashboardName,
				AccountId = accountId,
				PerAccountId = perAccountId,
				IsDeleted = isDeleted
			};
		}

		public ILogStructure LogStructure { get; }

		public class DashboardIdLogStructure : ILogStructure
		{
			public string DashboardId { get; set; }

			public string DashboardName { get; set; }

			public string AccountId { get; set; }

			public string PerAccountId { get; set; }

			public string IsDeleted { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
