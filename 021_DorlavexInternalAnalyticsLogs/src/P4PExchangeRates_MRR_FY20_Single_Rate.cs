/*
 * Wraps one P4P MRR_FY20 single-rate row as a log record of type P4P_EXCHANGE_MRR_FY20_SINGLE_RATE
 * from source "Excel". Its structure has the same six text fields as P4PExchangeRates_Single_Rate:
 * a division, a start and end date, and AUD, GBP and USD. PayloadToString forwards the structure
 * to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_MRR_FY20_Single_Rate : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        public class P4PExchangeRates_MRR_FY20_Single_RateStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }

            public string Gbp { get; set; }

            public string Usd { get; set; }


        }

        /// <summary>
        /// Stores the given structure without copying it; a null argument is kept as null.
        /// </summary>
        public P4PExchangeRates_MRR_FY20_Single_Rate(P4PExchangeRates_MRR_FY20_Single_RateStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Positional currency order is aud, gbp, usd, matching the structure's member order.
        /// </summary>
        public P4PExchangeRates_MRR_FY20_Single_Rate(string division = null, string startDate = null, string endDate = null, string aud = null, string gbp = null, string usd = null)
        {

            LogStructure = new P4PExchangeRates_MRR_FY20_Single_RateStructure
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
        /// This tag is read by GetLogType, and it is what separates these rows from
        /// P4PExchangeRates_Single_Rate.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_MRR_FY20_SINGLE_RATE;

        public static string Source = "Excel";

    }
}
