/*
 * Wraps one RBA exchange-rate row as a log record of type RBA_EXCHANGE_RATE from source "Excel".
 * The row holds a territory, a start and end, and GBP, AUD and USD values, all as text.
 * PayloadToString passes the structure to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class RBAExchangeRate : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Currency order is GBP, AUD, USD, as in NominalExchangeRates but not as in the P4P
        /// records.
        /// </summary>
        public class RBAExchangeRateStructure : ILogStructure
        {
            public string Territory { get; set; }

            public string Start { get; set; }      

            public string End { get; set; }

            public string Gbp { get; set; }

            public string Aud { get; set; }

            public string Usd { get; set; }


        }

        public RBAExchangeRate(RBAExchangeRateStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// The positional call new RBAExchangeRate("T", "s", "e", "a", "b") puts "a" in Gbp and "b"
        /// in Aud; named arguments avoid the mix-up.
        /// </summary>
        public RBAExchangeRate(string territory = null, string start = null, string end = null, string gbp = null, string aud = null, string usd = null)
        {

            LogStructure = new RBAExchangeRateStructure
            {
                Territory = territory,
                Start = start,
                End = end,
                Gbp = gbp,
                Aud = aud,
                Usd = usd,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.RBA_EXCHANGE_RATE;

        public static string Source = "Excel";

    }
}
