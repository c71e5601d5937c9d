/*
 * Wraps one P4P budget-rate row as a log record of type P4P_EXCHANGE_BUDGET_RATE from source
 * "Excel". It has the same six text fields as P4PExchangeRates_Average_Rate, and the structure is
 * rendered by MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_Budget_Rate : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        public class P4PExchangeRates_Budget_RateStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }

            public string Gbp { get; set; }

            public string Usd { get; set; }


        }

        /// <summary>
        /// Stores the reference it is given, so if two records share one structure, both payloads
        /// change together.
        /// </summary>
        public P4PExchangeRates_Budget_Rate(P4PExchangeRates_Budget_RateStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Example: new P4PExchangeRates_Budget_Rate("D1", null, null, "1.5") sets only Division
        /// and Aud; Gbp and Usd default to null.
        /// </summary>
        public P4PExchangeRates_Budget_Rate(string division = null, string startDate = null, string endDate = null, string aud = null, string gbp = null, string usd = null)
        {

            LogStructure = new P4PExchangeRates_Budget_RateStructure
            {
                Division = division,
                StartDate = startDate,
                EndDate = endDate,
                Aud = aud,
                Gbp = gbp,
                Usd = usd,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        /// <summary>
        /// Besides the type names, this tag alone tells budget rows from average-rate rows.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_BUDGET_RATE;

        public static string Source = "Excel";

    }
}
