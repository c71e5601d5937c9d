namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsHistoryMonthEnd : INoOrganisationEventLog
	{
		/// <summary>
		/// This field is static and writable, so assigning it changes GetLogType for every existing
		/// and future instance.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_HISTORY_MONTH_END;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsHistoryMonthEnd(GPDebtorsHistoryMonthEndStructure properties){LogStructure = properties;}

		/// <summary>
		/// DebtorHistoryDate is the sixteenth positional parameter, so setting it without naming it
		/// means passing all fifteen parameters before it, nulls included.
		/// </summary>
		public GPDebtorsHistoryMonthEnd(string accountNumber = null, string documentDate = null, string dueDate = null, string transactionType = null, string documentType = null, string documentNumber = null, string currentValue = null, string originalValue = null, string currency = null, string territory = null, string agingBand = null, string gbp = null, string averagePayDate = null, string jira = null, string dataSource = null, string debtorHistoryDate = null)
		{
			LogStructure = new GPDebtorsHistoryMonthEndStructure
			{AccountNumber = accountNumber, DocumentDate = documentDate, DueDate = dueDate, TransactionType = transactionType, DocumentType = documentType, DocumentNumber = documentNumber, CurrentValue = currentValue, OriginalValue = originalValue, Currency = currency, Territory = territory, AgingBand = agingBand, Gbp = gbp, AveragePayDate = averagePayDate, Jira = jira, DataSource = dataSource, DebtorHistoryDate = debtorHistoryDate
			};
		}

		/// <summary>
		/// It is assigned only in the constructors, so the reference cannot be replaced afterwards,
		/// though the structure's own setters stay usable.
		/// </summary>
		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsHistoryMonthEndStructure : ILogStructure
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
			public string DataSource { get; set; }
			public string DebtorHistoryDate { get; set; }
		}
	}
}
