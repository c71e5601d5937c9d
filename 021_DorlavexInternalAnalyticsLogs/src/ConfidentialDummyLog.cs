/*
 * Holds four free-form string properties as an analytics event with its own LogType, serialized to
 * JSON the same way as the other event classes.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class ConfidentialDummyLog : IOrganisationEventLog
	{
	    public static TypeEnum LogType = TypeEnum.CONFIDENTIAL_DUMMY_LOG;
	    public TypeEnum GetLogType()
	    {
	        return LogType;
	    }
		/// <summary>
		/// Keeps the given structure by reference rather than a copy.
		/// </summary>
		public ConfidentialDummyLog(ConfidentialDummyLogStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// Each argument maps to the property at the same position, priperty4 to Priperty4
		/// included; unset ones stay null.
		/// </summary>
		public ConfidentialDummyLog(string property1 = null, string property2 = null, string property3 = null, string priperty4 = null)
		{
			LogStructure = new ConfidentialDummyLogStructure
			{
				Property1 = property1,
				Property2 = property2,
				Property3 = property3,
				Priperty4 = priperty4
			};
		}

		public ILogStructure LogStructure { get; }

		public class ConfidentialDummyLogStructure : ILogStructure
		{
			public string Property1 { get; set; }

			public string Property2 { get; set; }

			public string Property3 { get; set; }

			public string Priperty4 { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
