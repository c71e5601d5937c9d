namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPAccountExtra : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_ACCOUNT_EXTRA;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPAccountExtra(GPAccountExtraStructure properties){LogStructure = properties;}

		/// <summary>
		/// Values are stored as the strings given, so a day count reaches the payload as text such
		/// as "45", with no parsing or range check.
		/// </summary>
		public GPAccountExtra(string accountNumber = null, string currencyCode = null, string averageDebtorsDays = null, string accountClass = null)
		{
			LogStructure = new GPAccountExtraStructure
			{AccountNumber = accountNumber, CurrencyCode = currencyCode, AverageDebtorsDays = averageDebtorsDays, AccountClass = accountClass};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPAccountExtraStructure : ILogStructure
		{
			public string AccountNumber { get; set; }
			public string CurrencyCode { get; set; }
			public string AverageDebtorsDays { get; set; }
			public string AccountClass { get; set; }
		}
	}
}
