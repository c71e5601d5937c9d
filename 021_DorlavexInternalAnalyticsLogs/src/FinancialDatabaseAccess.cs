/*
 * Records a user opening a financial database as an analytics log entry. The only constructor
 * takes a structure, so the caller fills FinancialDatabaseAccessStructure, and PayloadToString
 * passes that same object to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// A user opening a financial database; the user fields hold an anonymised name.
	/// </summary>
	public class FinancialDatabaseAccess : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.FINANCIAL_DATABASE_ACCESS;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		public FinancialDatabaseAccess(FinancialDatabaseAccessStructure properties)
		{
			LogStructure = properties;
		}

		public ILogStructure LogStructure { get; }

		public class FinancialDatabaseAccessStructure : ILogStructure
		{
			public string Browser { get; set; }

			public string Device { get; set; }

			public string Os { get; set; }

			public string Subdomain { get; set; }

			public string TimeOpened { get; set; }

			/// <summary>
			/// Separate from TimeOpened; both are strings the caller formats, and nothing here
			/// derives one from the other.
			/// </summary>
			public string Localtimeopened { get; set; }

			public string UserId { get; set; }

			public string Username { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
