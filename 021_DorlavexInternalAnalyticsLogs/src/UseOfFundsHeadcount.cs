/*
 * Wraps one use-of-funds headcount row as a log record of type USE_OF_FUNDS_HEADCOUNT from source
 * "Excel". A division, department, department name, date and quantity are stored as text and
 * forwarded by PayloadToString to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class UseOfFundsHeadcount : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Department and DepartmentName are separate fields, and nothing ties one to the other.
        /// </summary>
        public class UseOfFundsHeadcountStructure : ILogStructure
        {
            public string Division { get; set; }

            public string Department { get; set; }      

            public string DepartmentName { get; set; }

            public string UseOfFundsDate { get; set; }

            public string Quantity { get; set; }


        }

        public UseOfFundsHeadcount(UseOfFundsHeadcountStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Example: new UseOfFundsHeadcount("D1", "200", null, null, "5") sets Division, Department
        /// and Quantity, leaving DepartmentName and UseOfFundsDate null.
        /// </summary>
        public UseOfFundsHeadcount(string division = null, string department = null, string departmentName = null, string useOfFundsDate = null, string quantity = null)
        {

            LogStructure = new UseOfFundsHeadcountStructure
            {
                Division = division,
                Department = department,
                DepartmentName = departmentName,
                UseOfFundsDate = useOfFundsDate,
                Quantity = quantity,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.USE_OF_FUNDS_HEADCOUNT;

        /// <summary>
        /// This is the same value as the other Excel-sourced records, so Source alone does not tell
        /// them apart.
        /// </summary>
        public static string Source = "Excel";

    }
}
