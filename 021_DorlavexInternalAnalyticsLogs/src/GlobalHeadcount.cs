namespace Dorlavex.InternalAnalytics.Logs
{
	public class GlobalHeadcount : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GLOBAL_HEADCOUNT;
		public static string Source = "Excel";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GlobalHeadcount(GlobalHeadcountStructure properties){LogStructure = properties;}

		/// <summary>
		/// FinancialsDate and FinancialsQuantity match the last two fields of GlobalCustomerCount
		/// in name and order. Like those, they are stored as unparsed strings, and any left out
		/// stay null.
		/// </summary>
		public GlobalHeadcount(string division = null, string department = null, string departmentName = null, string financialsDate = null, string financialsQuantity = null)
		{
			LogStructure = new GlobalHeadcountStructure
			{Division = division, Department = department, DepartmentName = departmentName, FinancialsDate = financialsDate, FinancialsQuantity = financialsQuantity};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GlobalHeadcountStructure : ILogStructure
		{
			public string Division { get; set; }
			public string Department { get; set; }
			public string DepartmentName { get; set; }
			public string FinancialsDate { get; set; }
			public string FinancialsQuantity { get; set; }
		}
	}
}
