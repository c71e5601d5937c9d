namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsCurrency : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_CURRENCY;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsCurrency(GPDebtorsCurrencyStructure properties){LogStructure = properties;}

		/// <summary>
		/// ExchangeRate is text, so a rate such as 1.2345 is kept exactly as the caller formatted
		/// it. new GPDebtorsCurrency("AUD") sets only Code and leaves the other three null.
		/// </summary>
		public GPDebtorsCurrency(string code = null, string isoCode = null, string isoName = null, string exchangeRate = null)
		{
			LogStructure = new GPDebtorsCurrencyStructure
			{Code = code, IsoCode = isoCode, IsoName = isoName, ExchangeRate = exchangeRate};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsCurrencyStructure : ILogStructure
		{
			public string Code { get; set; }
			public string IsoCode { get; set; }
			public string IsoName { get; set; }
			public string ExchangeRate { get; set; }
		}
	}
}
