namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPCompany : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_COMPANY;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		/// <summary>
		/// The passed object is kept by reference, so setting its properties afterwards changes the
		/// next PayloadToString result.
		/// </summary>
		public GPCompany(GPCompanyStructure properties){LogStructure = properties;}

		/// <summary>
		/// Arguments map onto properties in declared order, so setting only userDefined2 needs a
		/// named argument, and every other property then stays null.
		/// </summary>
		public GPCompany(string customerNumber = null, string customerName = null, string customerClass = null, string parent = null, string division = null, string greatPlainsDatabase = null, string createdDate = null, string userDefined2 = null)
		{
			LogStructure = new GPCompanyStructure
			{CustomerNumber = customerNumber, CustomerName = customerName, CustomerClass = customerClass, Parent = parent, Division = division, GreatPlainsDatabase = greatPlainsDatabase, CreatedDate = createdDate, UserDefined2 = userDefined2};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GPCompanyStructure : ILogStructure
		{
			public string CustomerNumber { get; set; }
			public string CustomerName { get; set; }
			public string CustomerClass { get; set; }
			public string Parent { get; set; }
			public string Division { get; set; }
			public string GreatPlainsDatabase { get; set; }
			public string CreatedDate { get; set; }
			public string UserDefined2 { get; set; }
		}
	}
}
