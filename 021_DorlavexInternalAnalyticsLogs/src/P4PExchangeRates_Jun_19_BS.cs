/*
 * Wraps one P4P Jun_19_BS row as a log record of type P4P_EXCHANGE_JUN_19_BS from source "Excel".
 * It holds a division, a start date, an end date and one AUD value as text.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class P4PExchangeRates_Jun_19_BS : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// It has the same members as the other Jun_*_BS structures but is a distinct nested type,
        /// so one cannot stand in for another in the structure constructor.
        /// </summary>
        public class P4PExchangeRates_Jun_19_BSStructure : ILogStructure
        {
            public string Division { get; set; }

            public string StartDate { get; set; }      

            public string EndDate { get; set; }

            public string Aud { get; set; }


        }

        public P4PExchangeRates_Jun_19_BS(P4PExchangeRates_Jun_19_BSStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Positional order is division, startDate, endDate, aud; new
        /// P4PExchangeRates_Jun_19_BS(aud: "0.7") leaves the first three null.
        /// </summary>
        public P4PExchangeRates_Jun_19_BS(string division = null, string startDate = null, string endDate = null, string aud = null)
        {

            LogStructure = new P4PExchangeRates_Jun_19_BSStructure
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

        public static TypeEnum LogType = TypeEnum.P4P_EXCHANGE_JUN_19_BS;

        public static string Source = "Excel";

    }
}
