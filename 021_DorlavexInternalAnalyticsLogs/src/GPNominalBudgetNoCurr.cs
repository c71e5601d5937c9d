/*
 * Carries one nominal budget row with a single local amount and financial year fields as a log
 * entry with no organisation. A constructor fills the nested structure, and PayloadToString gives
 * it to MetricsLogger. The type and source are static fields that every instance shares.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - AccountCode
    /// - BudgetName
    /// - BudgetDate
    /// - DebitAmountLocal
    /// - Territory
    /// - DepartmentCode
    /// - SubAccount
    /// - CurrencyTerritory
    /// - TransactionFinancialYear
    /// - CurrentFinancialYear
    /// - PreviousFinancialYear
    /// </summary>
    public class GPNominalBudgetNoCurr : INoOrganisationEventLog {
        /// <summary>
        /// This is a shared static field that GetLogType returns, so its value is the same for
        /// every entry.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_BUDGET_NOCURR;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// There are eleven string properties, each null by default. The three financial year
        /// fields are independent strings, and nothing checks how they relate to BudgetDate.
        /// </summary>
        public class GPNominalBudgetNoCurrStructure:ILogStructure {
            public string AccountCode { get; set; }
            public string BudgetName { get; set; }
            public string BudgetDate { get; set; }
            public string DebitAmountLocal { get; set; }
            public string Territory { get; set; }
            public string DepartmentCode { get; set; }
            public string SubAccount { get; set; }
            public string CurrencyTerritory { get; set; }
            public string TransactionFinancialYear { get; set; }
            public string CurrentFinancialYear { get; set; }
            public string PreviousFinancialYear { get; set; }
        }

        /// <summary>
        /// The structure is stored by reference, so the caller and this entry share later edits to
        /// it.
        /// </summary>
        public GPNominalBudgetNoCurr(GPNominalBudgetNoCurrStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// Parameters bind by position. For example, ("4000", "B1", "2024-01") sets AccountCode,
        /// BudgetName and BudgetDate and leaves the other eight fields null. Named arguments guard
        /// against order mix-ups between the string fields.
        /// </summary>
        public GPNominalBudgetNoCurr(string accountCode = default(string), string budgetName = default(string), string budgetDate = default(string), string debitAmountLocal = default(string), string territory = default(string), string departmentCode = default(string), string subAccount = default(string), string currencyTerritory = default(string), string transactionFinancialYear = default(string), string currentFinancialYear = default(string), string previousFinancialYear = default(string)) { 
            
            LogStructure = new GPNominalBudgetNoCurrStructure() { AccountCode = accountCode, BudgetName = budgetName, BudgetDate = budgetDate, DebitAmountLocal = debitAmountLocal, Territory = territory, DepartmentCode = departmentCode, SubAccount = subAccount, CurrencyTerritory = currencyTerritory, TransactionFinancialYear = transactionFinancialYear, CurrentFinancialYear = currentFinancialYear, PreviousFinancialYear = previousFinancialYear };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
