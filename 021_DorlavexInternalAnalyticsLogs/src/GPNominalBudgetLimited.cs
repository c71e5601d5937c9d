/*
 * Carries one nominal budget row as a log entry with no organisation. Its 18 string fields are
 * held in a nested structure that either constructor fills. The structure is passed to
 * MetricsLogger by PayloadToString when a payload is requested. The log type and source come from
 * static fields that are shared by every instance. Amount fields are text, so nothing here adds,
 * converts or checks them.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - AccountCode
    /// - BudgetName
    /// - BudgetDate
    /// - DebitAmountGpb
    /// - DebitAmountAud
    /// - DebitAmountUsd
    /// - DebitAmountGpbCurrent
    /// - DebitAmountAudCurrent
    /// - DebitAmountUsdCurrent
    /// - DebitAmountLocal
    /// - Territory
    /// - DebitAmountGpbPrevyear
    /// - DebitAmountAudPrevyear
    /// - DebitAmountUsdPrevyear
    /// - Category3Number
    /// - TransformedAccount
    /// - LocalDivision
    /// - LocalDivisionCurrent
    /// </summary>
    public class GPNominalBudgetLimited : INoOrganisationEventLog {
        /// <summary>
        /// A static, non-readonly field, so an assignment to it changes the type reported by every
        /// instance from then on.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_BUDGET_LIMITED;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// Each debit amount variant is its own string property, and none of them is computed from
        /// another. DebitAmountGpb, DebitAmountGpbCurrent and DebitAmountGpbPrevyear can therefore
        /// disagree, and they are stored exactly as they were supplied.
        /// </summary>
        public class GPNominalBudgetLimitedStructure:ILogStructure {
            public string AccountCode { get; set; }
            public string BudgetName { get; set; }
            public string BudgetDate { get; set; }
            public string DebitAmountGpb { get; set; }
            public string DebitAmountAud { get; set; }
            public string DebitAmountUsd { get; set; }
            public string DebitAmountGpbCurrent { get; set; }
            public string DebitAmountAudCurrent { get; set; }
            public string DebitAmountUsdCurrent { get; set; }
            public string DebitAmountLocal { get; set; }
            public string Territory { get; set; }
            public string DebitAmountGpbPrevyear { get; set; }
            public string DebitAmountAudPrevyear { get; set; }
            public string DebitAmountUsdPrevyear { get; set; }
            public string Category3Number { get; set; }
            public string TransformedAccount { get; set; }
            public string LocalDivision { get; set; }
            public string LocalDivisionCurrent { get; set; }
        }

        /// <summary>
        /// The caller's structure object is stored itself, without a copy, and a null argument is
        /// stored as null.
        /// </summary>
        public GPNominalBudgetLimited(GPNominalBudgetLimitedStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// All 18 parameters default to null and bind by position in declaration order. For
        /// example, new GPNominalBudgetLimited(accountCode: "4000", debitAmountLocal: "250.00")
        /// sets two fields and leaves 16 null. Named arguments keep calls correct if the parameter
        /// order ever changes.
        /// </summary>
        public GPNominalBudgetLimited(string accountCode = default(string), string budgetName = default(string), string budgetDate = default(string), string debitAmountGpb = default(string), string debitAmountAud = default(string), string debitAmountUsd = default(string), string debitAmountGpbCurrent = default(string), string debitAmountAudCurrent = default(string), string debitAmountUsdCurrent = default(string), string debitAmountLocal = default(string), string territory = default(string), string debitAmountGpbPrevyear = default(string), string debitAmountAudPrevyear = default(string), string debitAmountUsdPrevyear = default(string), string category3Number = default(string), string transformedAccount = default(string), string localDivision = default(string), string localDivisionCurrent = default(string)) { 
            
            LogStructure = new GPNominalBudgetLimitedStructure() { AccountCode = accountCode, BudgetName = budgetName, BudgetDate = budgetDate, DebitAmountGpb = debitAmountGpb, DebitAmountAud = debitAmountAud, DebitAmountUsd = debitAmountUsd, DebitAmountGpbCurrent = debitAmountGpbCurrent, DebitAmountAudCurrent = debitAmountAudCurrent, DebitAmountUsdCurrent = debitAmountUsdCurrent, DebitAmountLocal = debitAmountLocal, Territory = territory, DebitAmountGpbPrevyear = debitAmountGpbPrevyear, DebitAmountAudPrevyear = debitAmountAudPrevyear, DebitAmountUsdPrevyear = debitAmountUsdPrevyear, Category3Number = category3Number, TransformedAccount = transformedAccount, LocalDivision = localDivision, LocalDivisionCurrent = localDivisionCurrent };
        }

        /// <summary>
        /// Set only by the constructors and exposed as the interface type, so reading a field back
        /// requires a cast to GPNominalBudgetLimitedStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// Returns whatever MetricsLogger.PayloadToString produces for the structure as it stands
        /// at the time of the call.
        /// </summary>
        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
