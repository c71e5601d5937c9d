/*
 * Wraps one monthly recurring revenue row as a log entry with no organisation attached. Either
 * constructor fills the nested string structure and stores it in LogStructure. GetLogType and
 * GetSource report two static fields shared by every instance, not anything from the row.
 * PayloadToString passes the stored structure to MetricsLogger, so the payload carries whatever
 * strings were set. Nothing here parses, converts or checks a value, and no field is worked out
 * from another.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - MonthlyDate
    /// - InvoiceType
    /// - Customer
    /// - Product
    /// - Date
    /// - DocumentNumber
    /// - Value
    /// - Quantity
    /// - DocumentType
    /// - Gbp
    /// - Aud
    /// - Usd
    /// - RepCode
    /// - Commission
    /// - GbpCurrent
    /// - AudCurrent
    /// - UsdCurrent
    /// - Territory
    /// - AdjQty
    /// - JiraTicket
    /// - ErpTerritory
    /// - TransactionFinancialYear
    /// - CurrentFinancialYear
    /// - PreviousFinancialYear
    /// - AusJun18Bs
    /// - AusJun19Bs
    /// - AusJun20Bs
    /// - AusCyBs
    /// - AusSingleBs
    /// - AusAverageBs
    /// - AusBudgetBs
    /// - AusBudgetFy20Bs
    /// - AusSingleMrr
    /// - ForwardBilling
    /// - Frequency
    /// - ValueMonthly
    /// - GbpMonthly
    /// - AudMonthly
    /// - UsdMonthly
    /// - GbpCurrentMonthly
    /// - AudCurrentMonthly
    /// - UsdCurrentMonthly
    /// - AusJun18BsMonthly
    /// - AusJun19BsMonthly
    /// - AusJun20BsMonthly
    /// - AusCyBsMonthly
    /// - AusSingleBsMonthly
    /// - AusAverageBsMonthly
    /// - AusBudgetBsMonthly
    /// - AusBudgetFy20BsMonthly
    /// - AusSingleMrrMonthly
    /// </summary>
    public class GPMonthlyRecurringRevenue : INoOrganisationEventLog {
        /// <summary>
        /// This static field is not readonly, so it belongs to the type rather than to any one
        /// entry. GetLogType reads it on each call, so an assignment anywhere changes what every
        /// instance reports from then on.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_MONTHLY_RECURRING_REVENUE;

        /// <summary>
        /// GetSource returns this label for every instance. Like LogType, it is a shared static
        /// field that is read at call time.
        /// </summary>
        public static string Source = "Great Plains";

        /// <summary>
        /// The result comes from the static field, so two entries holding different rows still
        /// report the same type.
        /// </summary>
        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// Holds one row as 51 independent string properties, each null until set. A blank, a
        /// number with separators or a malformed date is stored exactly as given.
        /// </summary>
        public class GPMonthlyRecurringRevenueStructure:ILogStructure {
            public string MonthlyDate { get; set; }
            public string InvoiceType { get; set; }
            public string Customer { get; set; }
            public string Product { get; set; }
            public string Date { get; set; }
            public string DocumentNumber { get; set; }
            public string Value { get; set; }
            public string Quantity { get; set; }
            public string DocumentType { get; set; }
            public string Gbp { get; set; }
            public string Aud { get; set; }
            public string Usd { get; set; }
            public string RepCode { get; set; }
            public string Commission { get; set; }
            public string GbpCurrent { get; set; }
            public string AudCurrent { get; set; }
            public string UsdCurrent { get; set; }
            public string Territory { get; set; }
            public string AdjQty { get; set; }
            public string JiraTicket { get; set; }
            public string ErpTerritory { get; set; }
            public string TransactionFinancialYear { get; set; }
            public string CurrentFinancialYear { get; set; }
            public string PreviousFinancialYear { get; set; }
            public string AusJun18Bs { get; set; }
            public string AusJun19Bs { get; set; }
            public string AusJun20Bs { get; set; }
            public string AusCyBs { get; set; }
            public string AusSingleBs { get; set; }
            public string AusAverageBs { get; set; }
            public string AusBudgetBs { get; set; }
            public string AusBudgetFy20Bs { get; set; }
            public string AusSingleMrr { get; set; }
            public string ForwardBilling { get; set; }
            public string Frequency { get; set; }
            /// <summary>
            /// ValueMonthly and the Monthly fields after it are plain stored strings, just like
            /// Value and Gbp. Nothing derives them here, so a caller who wants both values in the
            /// payload must set each one.
            /// </summary>
            public string ValueMonthly { get; set; }
            public string GbpMonthly { get; set; }
            public string AudMonthly { get; set; }
            public string UsdMonthly { get; set; }
            public string GbpCurrentMonthly { get; set; }
            public string AudCurrentMonthly { get; set; }
            public string UsdCurrentMonthly { get; set; }
            public string AusJun18BsMonthly { get; set; }
            public string AusJun19BsMonthly { get; set; }
            public string AusJun20BsMonthly { get; set; }
            public string AusCyBsMonthly { get; set; }
            public string AusSingleBsMonthly { get; set; }
            public string AusAverageBsMonthly { get; set; }
            public string AusBudgetBsMonthly { get; set; }
            public string AusBudgetFy20BsMonthly { get; set; }
            public string AusSingleMrrMonthly { get; set; }
        }

        /// <summary>
        /// Keeps the caller's structure by reference without copying it, so later edits made
        /// through the caller's variable show up in PayloadToString. A null argument is kept as a
        /// null LogStructure.
        /// </summary>
        public GPMonthlyRecurringRevenue(GPMonthlyRecurringRevenueStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// All 51 parameters are optional strings that default to null. Positional arguments bind
        /// in declaration order, so inserting or reordering a parameter silently moves positional
        /// callers onto the wrong fields, while named arguments avoid this. For example, new
        /// GPMonthlyRecurringRevenue(customer: "C1", value: "120") leaves the other 49 properties
        /// null. A call with no arguments lands here, because the other constructor needs its
        /// argument.
        /// </summary>
        public GPMonthlyRecurringRevenue(string monthlyDate = default(string), string invoiceType = default(string), string customer = default(string), string product = default(string), string date = default(string), string documentNumber = default(string), string value = default(string), string quantity = default(string), string documentType = default(string), string gbp = default(string), string aud = default(string), string usd = default(string), string repCode = default(string), string commission = default(string), string gbpCurrent = default(string), string audCurrent = default(string), string usdCurrent = default(string), string territory = default(string), string adjQty = default(string), string jiraTicket = default(string), string erpTerritory = default(string), string transactionFinancialYear = default(string), string currentFinancialYear = default(string), string previousFinancialYear = default(string), string ausJun18Bs = default(string), string ausJun19Bs = default(string), string ausJun20Bs = default(string), string ausCyBs = default(string), string ausSingleBs = default(string), string ausAverageBs = default(string), string ausBudgetBs = default(string), string ausBudgetFy20Bs = default(string), string ausSingleMrr = default(string), string forwardBilling = default(string), string frequency = default(string), string valueMonthly = default(string), string gbpMonthly = default(string), string audMonthly = default(string), string usdMonthly = default(string), string gbpCurrentMonthly = default(string), string audCurrentMonthly = default(string), string usdCurrentMonthly = default(string), string ausJun18BsMonthly = default(string), string ausJun19BsMonthly = default(string), string ausJun20BsMonthly = default(string), string ausCyBsMonthly = default(string), string ausSingleBsMonthly = default(string), string ausAverageBsMonthly = default(string), string ausBudgetBsMonthly = default(string), string ausBudgetFy20BsMonthly = default(string), string ausSingleMrrMonthly = default(string)) { 
            
            LogStructure = new GPMonthlyRecurringRevenueStructure() { MonthlyDate = monthlyDate, InvoiceType = invoiceType, Customer = customer, Product = product, Date = date, DocumentNumber = documentNumber, Value = value, Quantity = quantity, DocumentType = documentType, Gbp = gbp, Aud = aud, Usd = usd, RepCode = repCode, Commission = commission, GbpCurrent = gbpCurrent, AudCurrent = audCurrent, UsdCurrent = usdCurrent, Territory = territory, AdjQty = adjQty, JiraTicket = jiraTicket, ErpTerritory = erpTerritory, TransactionFinancialYear = transactionFinancialYear, CurrentFinancialYear = currentFinancialYear, PreviousFinancialYear = previousFinancialYear, AusJun18Bs = ausJun18Bs, AusJun19Bs = ausJun19Bs, AusJun20Bs = ausJun20Bs, AusCyBs = ausCyBs, AusSingleBs = ausSingleBs, AusAverageBs = ausAverageBs, AusBudgetBs = ausBudgetBs, AusBudgetFy20Bs = ausBudgetFy20Bs, AusSingleMrr = ausSingleMrr, ForwardBilling = forwardBilling, Frequency = frequency, ValueMonthly = valueMonthly, GbpMonthly = gbpMonthly, AudMonthly = audMonthly, UsdMonthly = usdMonthly, GbpCurrentMonthly = gbpCurrentMonthly, AudCurrentMonthly = audCurrentMonthly, UsdCurrentMonthly = usdCurrentMonthly, AusJun18BsMonthly = ausJun18BsMonthly, AusJun19BsMonthly = ausJun19BsMonthly, AusJun20BsMonthly = ausJun20BsMonthly, AusCyBsMonthly = ausCyBsMonthly, AusSingleBsMonthly = ausSingleBsMonthly, AusAverageBsMonthly = ausAverageBsMonthly, AusBudgetBsMonthly = ausBudgetBsMonthly, AusBudgetFy20BsMonthly = ausBudgetFy20BsMonthly, AusSingleMrrMonthly = ausSingleMrrMonthly };
        }

        /// <summary>
        /// This property is assigned only in the constructors, so the reference cannot be swapped
        /// afterwards, although the structure's setters stay public. It is typed as the interface,
        /// so reading a field back needs a cast to GPMonthlyRecurringRevenueStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// Passes the structure as it stands at the moment of the call, not as it was at
        /// construction, and returns MetricsLogger's result unchanged.
        /// </summary>
        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
