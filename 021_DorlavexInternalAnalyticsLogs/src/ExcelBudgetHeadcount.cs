/*
 * Carries one headcount budget row as a BUDGET_HEADCOUNT log with source "Excel". The row holds
 * division and department identifiers, a department name and one dated budget quantity. Type and
 * source come from static fields, and payload text comes from MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ExcelBudgetHeadcount : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public ExcelBudgetHeadcount(ExcelBudgetHeadcountStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Department and DepartmentName are separate parameters. A row can carry a code, a name,
        /// both or neither, and nothing ties one to the other.
        /// </summary>
        public ExcelBudgetHeadcount(string division = null, string department = null, string departmentName = null,
            string budgetDate = null, string budgetQuantity = null)
        {
            LogStructure = new ExcelBudgetHeadcountStructure
            {
                Division = division,
                Department = department,
                DepartmentName = departmentName,
                BudgetDate = budgetDate,
                BudgetQuantity = budgetQuantity
            };
        }


        public static TypeEnum LogType = TypeEnum.BUDGET_HEADCOUNT;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// BudgetQuantity is text, so a headcount such as "3" or "3.0" is passed on exactly as
        /// supplied.
        /// </summary>
        public class ExcelBudgetHeadcountStructure : ILogStructure
        {
            public string Division { get; set; }
            public string Department { get; set; }
            public string DepartmentName { get; set; }
            public string BudgetDate { get; set; }
            public string BudgetQuantity { get; set; }
        }
    }
}
