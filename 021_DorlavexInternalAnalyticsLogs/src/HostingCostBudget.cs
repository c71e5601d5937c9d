/*
 * Turns one hosting-cost budget row into a log event carrying thirteen string fields, with a
 * hosting-cost budget log type and a fixed source string. A caller passes either a built
 * HostingCostBudgetStructure or optional named values. The instance keeps that structure, and
 * MetricsLogger renders it through PayloadToString.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class HostingCostBudget : INoOrganisationEventLog
	{
        /// <summary>
        /// The last ten properties match HostingCostActualStructure in name and order; Date, Amount
        /// and ResourceId exist only here.
        /// </summary>
        public class HostingCostBudgetStructure : ILogStructure
        {
            public string Date { get; set; }
            /// <summary>
            /// Kept as text with no normalising, so "1,200.50" and "1200.5" remain different
            /// strings even when they mean the same amount.
            /// </summary>
            public string Amount { get; set; }
            public string ResourceId { get; set; }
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
		/// Adopts the passed object itself, so changes the caller makes later are reflected in the
		/// payload.
		/// </summary>
		public HostingCostBudget(HostingCostBudgetStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Parameters run in property order, all strings, so a positional call that drops one
		/// shifts every later value into the next property without any compiler error.
		/// </summary>
		public HostingCostBudget(string date = null, string amount = null, string resourceId = null, string resourceName = null, string serviceType = null, string eventType = null, string deviceCategory = null, string deviceType = null, string deviceUse = null, string hostingType = null, string division = null, string subaccount = null, string dataSource = null)
		{
			LogStructure = new HostingCostBudgetStructure
			{
				Date = date,
                Amount = amount,
                ResourceId = resourceId,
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
		/// Static field shared by every instance and open to reassignment.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.HOSTING_COST_BUDGET;
		public static string Source = "Excel";
	}
}
