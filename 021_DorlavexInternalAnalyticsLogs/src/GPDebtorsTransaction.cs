namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsTransaction : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_TRANSACTION;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsTransaction(GPDebtorsTransactionStructure properties){LogStructure = properties;}

		/// <summary>
		/// The thirteen leading parameters line up with GPDebtorsPostedCash's constructor, so a
		/// call written for that class also compiles here and leaves Jira null.
		/// </summary>
		public GPDebtorsTransaction(string accountNumber = null, string documentDate = null, string dueDate = null, string transactionType = null, string documentType = null, string documentNumber = null, string currentValue = null, string originalValue = null, string currency = null, string territory = null, string agingBand = null, string gbp = null, string averagePayDate = null, string jira = null)
		{
			LogStructure = new GPDebtorsTransactionStructure
			{AccountNumber = accountNumber, DocumentDate = documentDate, DueDate = dueDate, TransactionType = transactionType, DocumentType = documentType, DocumentNumber = documentNumber, CurrentValue = currentValue, OriginalValue = originalValue, Currency = currency, Territory = territory, AgingBand = agingBand, Gbp = gbp, AveragePayDate = averagePayDate, Jira = jira
			};
		}

		public ILogStructure LogStructure { get; }
		/// <summary>
		/// Reads LogStructure at call time, so the payload reflects property values set on the
		/// structure after construction.
		/// </summary>
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		/// <summary>
		/// Every property has a public setter with no checks, so empty strings and nulls are stored
		/// as given.
		/// </summary>
		public class GPDebtorsTransactionStructure : ILogStructure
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
			public string Jira { get; set; }
		}
	}
}
