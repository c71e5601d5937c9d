/*
 * Builds the same kind of log event as the plain revenue-budget class, but with a wider structure
 * and its own log type while keeping the same source string. A caller supplies either a filled
 * GPRevenueBudgetTransactionsDEVStructure or any subset of the 27 optional string arguments. The
 * instance keeps that structure for its lifetime, and PayloadToString passes it to MetricsLogger
 * for rendering.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPRevenueBudgetTransactionsDEV : INoOrganisationEventLog
	{
        /// <summary>
        /// The first eleven properties follow the other revenue-budget structure's order. The
        /// second currency field, though, is named AusCurrent here, where that class has
        /// AudCurrent. Code that maps one structure onto the other by property name has to allow
        /// for that difference.
        /// </summary>
        public class GPRevenueBudgetTransactionsDEVStructure : ILogStructure
        {
            public string Customer { get; set; }
            public string Product { get; set; }
            public string InvoiceType { get; set; }
            public string Division { get; set; }
            public string TransactionType { get; set; }
            public string Date { get; set; }
            public string Value { get; set; }
            public string GbpCurrent { get; set; }
            public string AusCurrent { get; set; }
            public string UsdCurrent { get; set; }
            public string Quantity { get; set; }
            /// <summary>
            /// From here on, the sixteen properties exist only in this structure. Like the rest
            /// they are plain strings, so amounts are neither parsed nor checked against each other
            /// here.
            /// </summary>
            public string AusJun18Bs { get; set; }
            public string AusJun19Bs { get; set; }
            public string AusJun20Bs { get; set; }
            public string AusCyBs { get; set; }
            public string AusSingleBs { get; set; }
            public string GbpSingleBs { get; set; }
            public string UsdSingleBs { get; set; }
            public string AusAverageBs { get; set; }
            public string GbpAverageBs { get; set; }
            public string UsdAverageBs { get; set; }
            public string AusBudgetBs { get; set; }
            public string GbpBudgetBs { get; set; }
            public string UsdBudgetBs { get; set; }
            public string AusBudgetFY20Bs { get; set; }
            public string AusUseOfFunds { get; set; }
            public string GbpUseOfFunds { get; set; }
        }
        /// <summary>
        /// Returns the class-wide static value, so every instance reports the same type, and a
        /// single assignment to LogType changes it for all of them at once.
        /// </summary>
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		/// <summary>
		/// Keeps the given reference rather than copying it; passing null leaves LogStructure null,
		/// and the result of PayloadToString then depends entirely on MetricsLogger.
		/// </summary>
		public GPRevenueBudgetTransactionsDEV(GPRevenueBudgetTransactionsDEVStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Parameters follow the property order exactly. Because all of them are strings, the
		/// compiler cannot catch a positional call that skips one: every later value lands in the
		/// neighbouring property. Named arguments tie each value to its property.
		/// </summary>
		public GPRevenueBudgetTransactionsDEV(string customer = null, string product = null, string invoiceType = null, string division = null, string transactionType = null, string date = null, string value = null, string gbpCurrent = null, string ausCurrent = null, string usdCurrent = null, string quantity = null, string ausJun18Bs = null, string ausJun19Bs = null, string ausJun20Bs = null, string ausCyBs = null, string ausSingleBs = null, string gbpSingleBs = null, string usdSingleBs = null, string ausAverageBs = null, string gbpAverageBs = null, string usdAverageBs = null, string ausBudgetBs = null, string gbpBudgetBs = null, string usdBudgetBs = null, string ausBudgetFY20Bs = null, string ausUseOfFunds = null, string gbpUseOfFunds = null)
		{
			LogStructure = new GPRevenueBudgetTransactionsDEVStructure
			{
				Customer = customer,
                Product = product,
                InvoiceType = invoiceType,
                Division = division,
                TransactionType = transactionType,
                Date = date,
                Value = value,
                GbpCurrent = gbpCurrent,
                AusCurrent = ausCurrent,
                UsdCurrent = usdCurrent,
                Quantity = quantity,
                AusJun18Bs = ausJun18Bs,
                AusJun19Bs = ausJun19Bs,
                AusJun20Bs = ausJun20Bs,
                AusCyBs = ausCyBs,
                AusSingleBs = ausSingleBs,
                GbpSingleBs = gbpSingleBs,
                UsdSingleBs = usdSingleBs,
                AusAverageBs = ausAverageBs,
                GbpAverageBs = gbpAverageBs,
                UsdAverageBs = usdAverageBs,
                AusBudgetBs = ausBudgetBs,
                GbpBudgetBs = gbpBudgetBs,
                UsdBudgetBs = usdBudgetBs,
                AusBudgetFY20Bs = ausBudgetFY20Bs,
                AusUseOfFunds = ausUseOfFunds,
                GbpUseOfFunds = gbpUseOfFunds,
			};
		}

		/// <summary>
		/// Typed as the interface and assignable only in a constructor, so readers must cast to
		/// GPRevenueBudgetTransactionsDEVStructure to reach the fields, and an instance never
		/// switches to another structure object.
		/// </summary>
		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			// Returns whatever MetricsLogger makes of the structure, unchanged; this class adds no
			// formatting of its own.
			return MetricsLogger.PayloadToString(LogStructure);
		}

		public static TypeEnum LogType = TypeEnum.GREATPLAINS_REVENUE_BUDGET_TRANSACTIONS_DEV;
		public static string Source = "Great Plains";
	}
}
