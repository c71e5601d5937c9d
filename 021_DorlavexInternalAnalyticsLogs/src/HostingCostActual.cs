/*
 * Turns one hosting-cost description row into a log event with ten string fields, a hosting-cost
 * log type and a fixed source string. The instance holds either a caller-supplied
 * HostingCostActualStructure or one built from optional named arguments, and PayloadToString
 * passes it to MetricsLogger.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class HostingCostActual : INoOrganisationEventLog
	{
        /// <summary>
        /// Holds descriptive fields only; unlike the budget structure in HostingCostBudget, there
        /// is no Date, Amount or ResourceId here, and every value is unvalidated text.
        /// </summary>
        public class HostingCostActualStructure : ILogStructure
        {
            public string ResourceName { get; set; }
            public string ServiceType { get; set; }
            public string EventType { get; set; }
            public string DeviceCategory { get; set; }
            public string DeviceType { get; set; }
            public string DeviceUse { get; set; }
            public string HostingType { get; set; }
            public string Division { get; set; }
            public string Subaccount { get; set; }
            public string DataSource { get; set; }
        }
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		/// <summary>
		/// Keeps the caller's reference, so the caller and this log share one structure object.
		/// </summary>
		public HostingCostActual(HostingCostActualStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Any parameter left out stays null, so new HostingCostActual(resourceName: "r1",
		/// division: "D") leaves eight properties null.
		/// </summary>
		public HostingCostActual(string resourceName = null, string serviceType = null, string eventType = null, string deviceCategory = null, string deviceType = null, string deviceUse = null, string hostingType = null, string division = null, string subaccount = null, string dataSource = null)
		{
			LogStructure = new HostingCostActualStructure
			{
				ResourceName = resourceName,
                ServiceType = serviceType,
                EventType = eventType,
                DeviceCategory = deviceCategory,
                DeviceType = deviceType,
                DeviceUse = deviceUse,
                HostingType = hostingType,
                Division = division,
                Subaccount = subaccount,
                DataSource = dataSource,
			};
		}

		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		/// <summary>
		/// Static and shared by every instance, so GetLogType gives the same answer for all of
		/// them.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.HOSTING_COST_ACTUAL;
		public static string Source = "Excel";
	}
}
