/*
 * Wraps one P4P use-of-funds rate row as a log record of type P4P_EXCHANGE_USE_OF_FUNDS from
 * source "Excel". Its structure holds a division, a start and end date, and two currencies, AUD
 * and GBP, all as text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_Use_Of_Funds : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// There is no USD member, unlike the average-rate, budget-rate and single-rate records;
        /// the order is AUD then GBP.
        /// </summary>
        public class P4PExchangeRates_Use_Of_FundsStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }

            public string Gbp { get; set; }


        }

        public P4PExchangeRates_Use_Of_Funds(P4PExchangeRates_Use_Of_FundsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All five parameters are optional; new P4PExchangeRates_Use_Of_Funds(gbp: "0.5") leaves
        /// the other four null.
        /// </summary>
        public P4PExchangeRates_Use_Of_Funds(string division = null, string startDate = null, string endDate = null, string aud = null, string gbp = null)
        {

            LogStructure = new P4PExchangeRates_Use_Of_FundsStructure
            {
                Division = division,
                StartDate = startDate,
                EndDate = endDate,
                Aud = aud,
                Gbp = gbp,

            };
        }

        /// <summary>
        /// Assigned once, by whichever constructor runs.
        /// </summary>
        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_USE_OF_FUNDS;

        public static string Source = "Excel";

    }
}
