namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsTransactionType : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_TRANSACTION_TYPE;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsTransactionType(GPDebtorsTransactionTypeStructure properties){LogStructure = properties;}

		/// <summary>
		/// Both parameters default to null, so new GPDebtorsTransactionType() yields a structure
		/// with no values set, and new GPDebtorsTransactionType("X") sets only Code.
		/// </summary>
		public GPDebtorsTransactionType(string code = null, string name = null)
		{
			LogStructure = new GPDebtorsTransactionTypeStructure
			{Code = code, Name = name};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsTransactionTypeStructure : ILogStructure
		{
			public string Code { get; set; }
			public string Name { get; set; }
		}
	}
}
