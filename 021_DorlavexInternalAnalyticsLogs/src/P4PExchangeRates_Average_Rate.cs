/*
 * Wraps one P4P average-rate row as a log record of type P4P_EXCHANGE_AVERAGE_RATE from source
 * "Excel". The nested structure holds a division, a start and end date, and AUD, GBP and USD
 * values, all as text. PayloadToString passes the structure to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_Average_Rate : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Currency order here is AUD, GBP, USD, unlike RBAExchangeRate's GBP, AUD, USD, so
        /// positional callers must follow each class's own order.
        /// </summary>
        public class P4PExchangeRates_Average_RateStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }

            public string Gbp { get; set; }

            public string Usd { get; set; }


        }

        public P4PExchangeRates_Average_Rate(P4PExchangeRates_Average_RateStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Dates are strings, and nothing checks that startDate comes before endDate.
        /// </summary>
        public P4PExchangeRates_Average_Rate(string division = null, string startDate = null, string endDate = null, string aud = null, string gbp = null, string usd = null)
        {

            LogStructure = new P4PExchangeRates_Average_RateStructure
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

        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_AVERAGE_RATE;

        public static string Source = "Excel";

    }
}
