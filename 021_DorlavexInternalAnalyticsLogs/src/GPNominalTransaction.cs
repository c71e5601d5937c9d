/*
 * Carries one nominal transaction line as a log entry with no organisation. Its 22 string fields
 * sit in a nested structure that either constructor fills. PayloadToString hands that structure to
 * MetricsLogger. GetLogType and GetSource return static fields that are shared by every instance,
 * whatever the row holds. Amounts, dates and years are all plain text, and nothing here parses or
 * checks them.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - JournalEntry
    /// - Series
    /// - TransactionDate
    /// - AccountCode
    /// - Territory
    /// - PostingType
    /// - Origin
    /// - Reference
    /// - DescriptionTwo
    /// - ClassSegment
    /// - Local
    /// - TdgGrp
    /// - DepartmentCode
    /// - Partner
    /// - Product
    /// - SubAccount
    /// - PaymentdocumentNumber
    /// - JiraNumber
    /// - CurrencyTerritory
    /// - TransactionFinancialYear
    /// - CurrentFinancialYear
    /// - PreviousFinancialYear
    /// </summary>
    public class GPNominalTransaction : INoOrganisationEventLog {
        /// <summary>
        /// This field is static and assignable, so changing it changes the type that every
        /// transaction entry reports.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_TRANSACTION;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// There are 22 string properties, each null until set. Local is the only amount-like field
        /// here and is stored as text. The three financial year fields are independent of
        /// TransactionDate, and nothing keeps them in step.
        /// </summary>
        public class GPNominalTransactionStructure:ILogStructure {
            public string JournalEntry { get; set; }
            public string Series { get; set; }
            public string TransactionDate { get; set; }
            public string AccountCode { get; set; }
            public string Territory { get; set; }
            public string PostingType { get; set; }
            public string Origin { get; set; }
            public string Reference { get; set; }
            public string DescriptionTwo { get; set; }
            public string ClassSegment { get; set; }
            public string Local { get; set; }
            public string TdgGrp { get; set; }
            public string DepartmentCode { get; set; }
            public string Partner { get; set; }
            public string Product { get; set; }
            public string SubAccount { get; set; }
            public string PaymentdocumentNumber { get; set; }
            public string JiraNumber { get; set; }
            public string CurrencyTerritory { get; set; }
            public string TransactionFinancialYear { get; set; }
            public string CurrentFinancialYear { get; set; }
            public string PreviousFinancialYear { get; set; }
        }

        /// <summary>
        /// Keeps the caller's structure object itself, so the caller and this entry see the same
        /// edits.
        /// </summary>
        public GPNominalTransaction(GPNominalTransactionStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// The 22 optional string parameters bind by position. Several neighbours, such as
        /// territory and postingType or departmentCode and partner, share a type and can be swapped
        /// without a compile error. For example, (journalEntry: "J1", accountCode: "4000", local:
        /// "99.50") sets three fields and leaves 19 null.
        /// </summary>
        public GPNominalTransaction(string journalEntry = default(string), string series = default(string), string transactionDate = default(string), string accountCode = default(string), string territory = default(string), string postingType = default(string), string origin = default(string), string reference = default(string), string descriptionTwo = default(string), string classSegment = default(string), string local = default(string), string tdgGrp = default(string), string departmentCode = default(string), string partner = default(string), string product = default(string), string subAccount = default(string), string paymentdocumentNumber = default(string), string jiraNumber = default(string), string currencyTerritory = default(string), string transactionFinancialYear = default(string), string currentFinancialYear = default(string), string previousFinancialYear = default(string)) { 
            
            LogStructure = new GPNominalTransactionStructure() { JournalEntry = journalEntry, Series = series, TransactionDate = transactionDate, AccountCode = accountCode, Territory = territory, PostingType = postingType, Origin = origin, Reference = reference, DescriptionTwo = descriptionTwo, ClassSegment = classSegment, Local = local, TdgGrp = tdgGrp, DepartmentCode = departmentCode, Partner = partner, Product = product, SubAccount = subAccount, PaymentdocumentNumber = paymentdocumentNumber, JiraNumber = jiraNumber, CurrencyTerritory = currencyTerritory, TransactionFinancialYear = transactionFinancialYear, CurrentFinancialYear = currentFinancialYear, PreviousFinancialYear = previousFinancialYear };
        }

        /// <summary>
        /// This property is assigned only here in the constructors. Reading a field back needs a
        /// cast to GPNominalTransactionStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// The structure's contents at the time of the call are what goes to MetricsLogger, and its
        /// result is returned unchanged.
        /// </summary>
        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
