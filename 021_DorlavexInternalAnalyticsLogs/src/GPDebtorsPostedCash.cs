namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsPostedCash : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_POSTED_CASH;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		/// <summary>
		/// Stores the given object rather than a copy, so later edits through its setters appear in
		/// the next payload. Passing null leaves LogStructure null.
		/// </summary>
		public GPDebtorsPostedCash(GPDebtorsPostedCashStructure properties){LogStructure = properties;}

		/// <summary>
		/// Omitted trailing arguments stay null. No amount or date string is parsed here, so
		/// "100.00" and "100" reach the payload as different text.
		/// </summary>
		public GPDebtorsPostedCash(string accountNumber = null, string documentDate = null, string dueDate = null, string transactionType = null, string documentType = null, string documentNumber = null, string currentValue = null, string originalValue = null, string currency = null, string territory = null, string agingBand = null, string gbp = null, string averagePayDate = null)
		{
			LogStructure = new GPDebtorsPostedCashStructure
			{AccountNumber = accountNumber, DocumentDate = documentDate, DueDate = dueDate, TransactionType = transactionType, DocumentType = documentType, DocumentNumber = documentNumber, CurrentValue = currentValue, OriginalValue = originalValue, Currency = currency, Territory = territory, AgingBand = agingBand, Gbp = gbp, AveragePayDate = averagePayDate
			};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsPostedCashStructure : ILogStructure
		{
			public string AccountNumber { get; set; }
			public string DocumentDate { get; set; }
			public string DueDate { get; set; }
			public string TransactionType { get; set; }
			public string DocumentType { get; set; }
			public string DocumentNumber { get; set; }
			public string CurrentValue { get; set; }
			public string OriginalValue { get; set; }
			public string Currency { get; set; }
			public string Territory { get; set; }
			public string AgingBand { get; set; }
			public string Gbp { get; set; }
			public string AveragePayDate { get; set; }
		}
	}
}
