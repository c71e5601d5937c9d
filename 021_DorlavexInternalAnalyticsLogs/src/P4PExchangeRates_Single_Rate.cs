/*
 * Wraps one P4P single-rate row as a log record of type P4P_EXCHANGE_SINGLE_RATE from source
 * "Excel". A division, a start and end date, and AUD, GBP and USD are held as text and sent
 * through MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_Single_Rate : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Rates are kept as strings, so "0.68" and "0,68" are both accepted unparsed.
        /// </summary>
        public class P4PExchangeRates_Single_RateStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }

            public string Gbp { get; set; }

            public string Usd { get; set; }


        }

        public P4PExchangeRates_Single_Rate(P4PExchangeRates_Single_RateStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Example: new P4PExchangeRates_Single_Rate(division: "D1", usd: "0.7") leaves StartDate,
        /// EndDate, Aud and Gbp null.
        /// </summary>
        public P4PExchangeRates_Single_Rate(string division = null, string startDate = null, string endDate = null, string aud = null, string gbp = null, string usd = null)
        {

            LogStructure = new P4PExchangeRates_Single_RateStructure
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
        /// <summary>
        /// Returns whatever MetricsLogger.PayloadToString makes of the current structure, including
        /// any edits made after construction.
        /// </summary>
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_SINGLE_RATE;

        public static string Source = "Excel";

    }
}
