/*
 * Wraps a two-string code-and-name pair as a log event with its own log type and a fixed source
 * string, rendered through MetricsLogger.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class HostingCostSubaccount : INoOrganisationEventLog
	{
        public class HostingCostSubaccountStructure : ILogStructure
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		public HostingCostSubaccount(HostingCostSubaccountStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Both values are optional, so new HostingCostSubaccount(code: "A1") yields a structure
		/// whose Name is null.
		/// </summary>
		public HostingCostSubaccount(string code = null, string name = null)
		{
			LogStructure = new HostingCostSubaccountStructure
			{
				Code = code,
                Name = name,
			};
		}

		/// <summary>
		/// Cast back to HostingCostSubaccountStructure to read Code or Name.
		/// </summary>
		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		public static TypeEnum LogType = TypeEnum.HOSTING_COST_SUBACCOUNT;
		public static string Source = "Excel";
	}
}
