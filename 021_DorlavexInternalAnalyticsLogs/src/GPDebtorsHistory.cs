namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsHistory : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_HISTORY;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsHistory(GPDebtorsHistoryStructure properties){LogStructure = properties;}

		/// <summary>
		/// Positional arguments fill properties in declared order, so the eleventh one sets Gbp.
		/// Named arguments keep values from shifting into the wrong field.
		/// </summary>
		public GPDebtorsHistory(string accountNumber = null, string customerName = null, string documentDate = null, string dueDate = null, string transactionType = null, string documentType = null, string documentNumber = null, string originalValue = null, string currency = null, string territory = null, string gbp = null, string parentAccount = null)
		{
			LogStructure = new GPDebtorsHistoryStructure
			{AccountNumber = accountNumber, CustomerName = customerName, DocumentDate = documentDate, DueDate = dueDate, TransactionType = transactionType, DocumentType = documentType, DocumentNumber = documentNumber, OriginalValue = originalValue, Currency = currency, Territory = territory, Gbp = gbp, ParentAccount = parentAccount};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		/// <summary>
		/// Unlike the month-end, posted-cash and transaction structures, this one carries
		/// CustomerName and ParentAccount but has no CurrentValue, AgingBand or AveragePayDate.
		/// </summary>
		public class GPDebtorsHistoryStructure : ILogStructure
		{
			public string AccountNumber { get; set; }
			public string CustomerName { get; set; }
			public string DocumentDate { get; set; }
			public string DueDate { get; set; }
			public string TransactionType { get; set; }
			public string DocumentType { get; set; }
			public string DocumentNumber { get; set; }
			public string OriginalValue { get; set; }
			public string Currency { get; set; }
			public string Territory { get; set; }
			public string Gbp { get; set; }
			public string ParentAccount { get; set; }
		}
	}
}
