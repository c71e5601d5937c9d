namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsAverageDebtorDays : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_AVERAGE_DEBTORS_DAYS;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsAverageDebtorDays(GPDebtorsAverageDebtorDaysStructure properties){LogStructure = properties;}

		/// <summary>
		/// Date and Days are plain strings, so their format is whatever the caller supplies.
		/// Nothing here parses, rounds or validates them, and omitted values stay null.
		/// </summary>
		public GPDebtorsAverageDebtorDays(string accountNumber = null, string date = null, string days = null, string territory = null)
		{
			LogStructure = new GPDebtorsAverageDebtorDaysStructure
			{AccountNumber = accountNumber, Date = date, Days = days, Territory = territory};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsAverageDebtorDaysStructure : ILogStructure
		{
			public string AccountNumber { get; set; }
			public string Date { get; set; }
			public string Days { get; set; }
			public string Territory { get; set; }
		}
	}
}
