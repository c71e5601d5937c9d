namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPDebtorsAgingBands : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_DEBTORS_AGING_BANDS;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPDebtorsAgingBands(GPDebtorsAgingBandsStructure properties){LogStructure = properties;}

		/// <summary>
		/// With no arguments, Code and Description are both null, while new
		/// GPDebtorsAgingBands("B1") sets only Code.
		/// </summary>
		public GPDebtorsAgingBands(string code = null, string description = null)
		{
			LogStructure = new GPDebtorsAgingBandsStructure
			{Code = code, Description = description};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPDebtorsAgingBandsStructure : ILogStructure
		{
			public string Code { get; set; }
			public string Description { get; set; }
		}
	}
}
