/*
 * Wraps one P4P CY_BS row as a log record of type P4P_EXCHANGE_CY_BS from source "Excel". Unlike
 * the average-rate and budget-rate records, its structure carries only one currency, AUD, beside
 * the division and dates.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_CY_BS : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// There are only four text fields; with no GBP or USD member, such values have nowhere to
        /// go in this record.
        /// </summary>
        public class P4PExchangeRates_CY_BSStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }


        }

        public P4PExchangeRates_CY_BS(P4PExchangeRates_CY_BSStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All four parameters are optional, so an empty call yields a structure with every field
        /// null.
        /// </summary>
        public P4PExchangeRates_CY_BS(string division = null, string startDate = null, string endDate = null, string aud = null)
        {

            LogStructure = new P4PExchangeRates_CY_BSStructure
            {
                Division = division,
                StartDate = startDate,
                EndDate = endDate,
                Aud = aud,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_CY_BS;

        public static string Source = "Excel";

    }
}
