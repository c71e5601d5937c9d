/*
 * Represents one sales record as a log event made of 21 string fields, tagged with a sales log
 * type and a fixed source string. Construction either adopts a caller-built GPSalesStructure or
 * builds one from optional named arguments. Serialisation is delegated to MetricsLogger through
 * PayloadToString. The log type and source are static, so they describe the class rather than any
 * one record.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPSales : INoOrganisationEventLog
	{
        /// <summary>
        /// Numeric and yes/no-looking values such as Value, Cost, Quantity, OnHold, Posted and
        /// Commission are stored as text. Comparing them as strings is ordinal, so "9" sorts after
        /// "10".
        /// </summary>
        public class GPSalesStructure : ILogStructure
        {
            public string InvoiceType { get; set; }
            public string Customer { get; set; }
            public string Product { get; set; }
            public string Date { get; set; }
            public string Territory { get; set; }
            public string DocumentNumber { get; set; }
            public string Value { get; set; }
            public string Cost { get; set; }
            public string Quantity { get; set; }
            public string OnHold { get; set; }
            public string DocumentType { get; set; }
            public string Posted { get; set; }
            public string Frequency { get; set; }
            public string RepCode { get; set; }
            public string Commission { get; set; }
            /// <summary>
            /// Spelled FurtureTimesRepeat, matching the constructor parameter furtureTimesRepeat.
            /// Renaming the parameter breaks callers that pass it by name, and renaming the
            /// property changes what readers of the structure see.
            /// </summary>
            public string FurtureTimesRepeat { get; set; }
            public string JiraTicket { get; set; }
            public string ErpTerritory { get; set; }
            /// <summary>
            /// The transaction, current and previous financial years are three independent
            /// caller-supplied strings; nothing here derives one from Date or checks that they line
            /// up.
            /// </summary>
            public string TransactionFinancialYear { get; set; }
            public string CurrentFinancialYear { get; set; }
            public string PreviousFinancialYear { get; set; }
        }
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		/// <summary>
		/// Adopts the caller's structure by reference, so edits the caller makes afterwards flow
		/// into the payload.
		/// </summary>
		public GPSales(GPSalesStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// With every parameter defaulting to null, new GPSales(customer: "C1", value: "250",
		/// posted: "1") sets three properties and leaves the other eighteen null.
		/// </summary>
		public GPSales(string invoiceType = null, string customer = null, string product = null, string date = null, string territory = null, string documentNumber = null, string value = null, string cost = null, string quantity = null, string onHold = null, string documentType = null, string posted = null, string frequency = null, string repCode = null, string commission = null, string furtureTimesRepeat = null, string jiraTicket = null, string erpTerritory = null, string transactionFinancialYear = null, string currentFinancialYear = null, string previousFinancialYear = null)
		{
			LogStructure = new GPSalesStructure
			{
				InvoiceType = invoiceType,
                Customer = customer,
                Product = product,
                Date = date,
                Territory = territory,
                DocumentNumber = documentNumber,
                Value = value,
                Cost = cost,
                Quantity = quantity,
                OnHold = onHold,
                DocumentType = documentType,
                Posted = posted,
                Frequency = frequency,
                RepCode = repCode,
                Commission = commission,
                FurtureTimesRepeat = furtureTimesRepeat,
                JiraTicket = jiraTicket,
                ErpTerritory = erpTerritory,
                TransactionFinancialYear = transactionFinancialYear,
                CurrentFinancialYear = currentFinancialYear,
                PreviousFinancialYear = previousFinancialYear,
			};
		}

		/// <summary>
		/// Exposed only as ILogStructure, so code that needs a field such as RepCode must cast back
		/// to GPSalesStructure.
		/// </summary>
		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		/// <summary>
		/// Static and not readonly: one shared value for all GPSales instances, and any assignment
		/// to it is seen by every later GetLogType call.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_SALES;
		public static string Source = "Great Plains";
	}
}
