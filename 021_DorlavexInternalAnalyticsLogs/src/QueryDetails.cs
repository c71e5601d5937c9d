/*
 * Records one query run as an analytics log entry, built only from a caller-filled
 * QueryDetailsStructure that PayloadToString hands to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// One query run against a database: who ran it, how long it took and the query itself.
	/// </summary>
	public class QueryDetails : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.QUERY_DETAILS;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		public QueryDetails(QueryDetailsStructure properties)
		{
			LogStructure = properties;
		}

		public ILogStructure LogStructure { get; }

		public class QueryDetailsStructure : ILogStructure
		{
			public string UserId { get; set; }

			public string DatabaseId { get; set; }

			public string Subdomain { get; set; }

			public string Duration { get; set; }

			/// <summary>
			/// QueryXml, QueryXmlLength and QueryXmlTruncated are set independently; nothing here
			/// measures or cuts the text, so the caller keeps the three consistent.
			/// </summary>
			public string QueryXml { get; set; }

			public string QueryXmlLength { get; set; }

			public string QueryXmlTruncated { get; set; }

			public string DatabaseHostName { get; set; }

			public string DatabaseName { get; set; }

			public string IndexingType { get; set; }

			public string StartTime { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
