/*
 * Wraps one row of revenue-budget transaction data as a log event. Every field in the row is a
 * string, and every instance shares one log type and one source value. A caller either passes a
 * ready GPRevenueBudgetTransactionsStructure or names just the fields it has. Either way the
 * instance holds that structure, and PayloadToString hands it to MetricsLogger to render as text.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPRevenueBudgetTransactions : INoOrganisationEventLog
	{
        /// <summary>
        /// Date, Value, Quantity and the three currency amounts are all kept as text, with no
        /// parsing or range check here, so a malformed number or date passes through exactly as
        /// given.
        /// </summary>
        public class GPRevenueBudgetTransactionsStructure : ILogStructure
        {
            public string Customer { get; set; }
            public string Product { get; set; }
            public string InvoiceType { get; set; }
            public string Division { get; set; }
            public string TransactionType { get; set; }
            public string Date { get; set; }
            public string Value { get; set; }
            public string GbpCurrent { get; set; }
            public string AudCurrent { get; set; }
            public string UsdCurrent { get; set; }
            public string Quantity { get; set; }
        }
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		/// <summary>
		/// Stores the caller's object itself, so later changes the caller makes to it appear in the
		/// payload; a null argument leaves LogStructure null.
		/// </summary>
		public GPRevenueBudgetTransactions(GPRevenueBudgetTransactionsStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Each parameter defaults to null, so new GPRevenueBudgetTransactions(customer: "C1",
		/// value: "10") fills two properties and leaves the other nine null.
		/// </summary>
		public GPRevenueBudgetTransactions(string customer = null, string product = null, string invoiceType = null, string division = null, string transactionType = null, string date = null, string value = null, string gbpCurrent = null, string audCurrent = null, string usdCurrent = null, string quantity = null)
		{
			LogStructure = new GPRevenueBudgetTransactionsStructure
			{
				Customer = customer,
                Product = product,
                InvoiceType = invoiceType,
                Division = division,
                TransactionType = transactionType,
                Date = date,
                Value = value,
                GbpCurrent = gbpCurrent,
                AudCurrent = audCurrent,
                UsdCurrent = usdCurrent,
                Quantity = quantity,
			};
		}

		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		/// <summary>
		/// A static field that is not readonly, so an assignment anywhere changes what GetLogType
		/// returns for every instance.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_REVENUE_BUDGET_TRANSACTIONS;
		public static string Source = "Great Plains";
	}
}
