/*
 * Records a financial statement export as an analytics log entry, built only from a caller-filled
 * FinancialStatementExportedStructure whose fields are all strings. PayloadToString hands that
 * structure to MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// A financial statement export and its size.
	/// </summary>
	public class FinancialStatementExported : IOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.FINANCIAL_STATEMENT_EXPORTED;
		public TypeEnum GetLogType()
		{
			return LogType;
		}
		public FinancialStatementExported(FinancialStatementExportedStructure properties)
		{
			LogStructure = properties;
		}

		public ILogStructure LogStructure { get; }

		public class FinancialStatementExportedStructure : ILogStructure
		{
			public string Exporttype { get; set; }

			public string Statementtype { get; set; }

			/// <summary>
			/// The column and row counts are held as text, so the caller converts numbers before
			/// setting them.
			/// </summary>
			public string Columncount { get; set; }

			public string Rowcount { get; set; }

			public string Userguid { get; set; }

			public string Status { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
