/*
 * Carries one summarised nominal transaction row as a log entry with no organisation. Its 22
 * string fields include amount variants held side by side. Either constructor stores them in a
 * nested structure, which PayloadToString passes to MetricsLogger. The log type and source come
 * from shared static fields. No amount is derived from another here.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Series
    /// - MonthTransactionDate
    /// - AccountCode
    /// - Territory
    /// - Origin
    /// - Local
    /// - GbpHistorical
    /// - GbpCurrent
    /// - AusHistorical
    /// - AusCurrent
    /// - UsdHistorical
    /// - UsdCurrent
    /// - GbpPrevYear
    /// - AusPrevYear
    /// - UsdPrevYear
    /// - PostingType
    /// - SubAccount
    /// - Category3Number
    /// - TransformedAccount
    /// - LocalDivision
    /// - LocalDivisionCurrent
    /// - Reference
    /// </summary>
    public class GPNominalTransactionLimited : INoOrganisationEventLog {
        /// <summary>
        /// A static field, so every instance returns the same type and any assignment affects all
        /// of them.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_TRANSACTION_LIMITED;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// GbpHistorical, GbpCurrent and GbpPrevYear, and the matching Aus and Usd fields, are
        /// separate strings that are each set by the caller. Setting one never fills another, and
        /// any mismatch between them is stored as given.
        /// </summary>
        public class GPNominalTransactionLimitedStructure:ILogStructure {
            public string Series { get; set; }
            public string MonthTransactionDate { get; set; }
            public string AccountCode { get; set; }
            public string Territory { get; set; }
            public string Origin { get; set; }
            public string Local { get; set; }
            public string GbpHistorical { get; set; }
            public string GbpCurrent { get; set; }
            public string AusHistorical { get; set; }
            public string AusCurrent { get; set; }
            public string UsdHistorical { get; set; }
            public string UsdCurrent { get; set; }
            public string GbpPrevYear { get; set; }
            public string AusPrevYear { get; set; }
            public string UsdPrevYear { get; set; }
            public string PostingType { get; set; }
            public string SubAccount { get; set; }
            public string Category3Number { get; set; }
            public string TransformedAccount { get; set; }
            public string LocalDivision { get; set; }
            public string LocalDivisionCurrent { get; set; }
            public string Reference { get; set; }
        }

        /// <summary>
        /// Stores the given structure by reference, and a null argument leaves LogStructure null.
        /// </summary>
        public GPNominalTransactionLimited(GPNominalTransactionLimitedStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// Parameters bind in declaration order, and reference comes last. For example, ("S1",
        /// "2024-01", "4000") fills Series, MonthTransactionDate and AccountCode and leaves 19
        /// fields null. Named arguments keep the many amount strings from landing in the wrong
        /// field.
        /// </summary>
        public GPNominalTransactionLimited(string series = default(string), string monthTransactionDate = default(string), string accountCode = default(string), string territory = default(string), string origin = default(string), string local = default(string), string gbpHistorical = default(string), string gbpCurrent = default(string), string ausHistorical = default(string), string ausCurrent = default(string), string usdHistorical = default(string), string usdCurrent = default(string), string gbpPrevYear = default(string), string ausPrevYear = default(string), string usdPrevYear = default(string), string postingType = default(string), string subAccount = default(string), string category3Number = default(string), string transformedAccount = default(string), string localDivision = default(string), string localDivisionCurrent = default(string), string reference = default(string)) { 
            
            LogStructure = new GPNominalTransactionLimitedStructure() { Series = series, MonthTransactionDate = monthTransactionDate, AccountCode = accountCode, Territory = territory, Origin = origin, Local = local, GbpHistorical = gbpHistorical, GbpCurrent = gbpCurrent, AusHistorical = ausHistorical, AusCurrent = ausCurrent, UsdHistorical = usdHistorical, UsdCurrent = usdCurrent, GbpPrevYear = gbpPrevYear, AusPrevYear = ausPrevYear, UsdPrevYear = usdPrevYear, PostingType = postingType, SubAccount = subAccount, Category3Number = category3Number, TransformedAccount = transformedAccount, LocalDivision = localDivision, LocalDivisionCurrent = localDivisionCurrent, Reference = reference };
        }

        /// <summary>
        /// This property is exposed as the interface, so reading a field back requires a cast to
        /// GPNominalTransactionLimitedStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// Each call uses the structure as it stands at that moment.
        /// </summary>
        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
