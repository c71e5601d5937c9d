namespace Dorlavex.InternalAnalytics.Logs
{
	public class GlobalCustomerCount : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GLOBAL_CUSTOMER_COUNT;
		/// <summary>
		/// Shares this source string with GLAllocationFSTable and GlobalHeadcount, while the
		/// GP-prefixed logs use a different one.
		/// </summary>
		public static string Source = "Excel";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GlobalCustomerCount(GlobalCustomerCountStructure properties){LogStructure = properties;}

		/// <summary>
		/// FinancialsQuantity is a string, so a count such as 120 travels as "120" with no numeric
		/// check. Positionally, the date and quantity are the ninth and tenth arguments, after
		/// eight classification strings, and omitted ones stay null.
		/// </summary>
		public GlobalCustomerCount(string budgetSource = null, string customerType = null, string division = null, string department = null, string partnerCode = null, string productType = null, string subAccount = null, string partnerType = null, string financialsDate = null, string financialsQuantity = null)
		{
			LogStructure = new GlobalCustomerCountStructure
			{BudgetSource = budgetSource, CustomerType = customerType, Division = division, Department = department, PartnerCode = partnerCode, ProductType = productType, SubAccount = subAccount, PartnerType = partnerType, FinancialsDate = financialsDate, FinancialsQuantity = financialsQuantity};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GlobalCustomerCountStructure : ILogStructure
		{
			public string BudgetSource { get; set; }
			public string CustomerType { get; set; }
			public string Division { get; set; }
			public string Department { get; set; }
			public string PartnerCode { get; set; }
			public string ProductType { get; set; }
			public string SubAccount { get; set; }
			public string PartnerType { get; set; }
			public string FinancialsDate { get; set; }
			public string FinancialsQuantity { get; set; }
		}
	}
}
