namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPInvoiceType : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_INVOICE_TYPE;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GPInvoiceType(GPInvoiceTypeStructure properties){LogStructure = properties;}

		/// <summary>
		/// TopLevel is stored as whatever string the caller gives, and leaving it or any other
		/// argument out makes that property null.
		/// </summary>
		public GPInvoiceType(string code = null, string description = null, string topLevel = null)
		{
			LogStructure = new GPInvoiceTypeStructure
			{Code = code, Description = description, TopLevel = topLevel};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPInvoiceTypeStructure : ILogStructure
		{
			public string Code { get; set; }
			public string Description { get; set; }
			public string TopLevel { get; set; }
		}
	}
}
