/*
 * Wraps one row of nominal exchange rates as a log record of type NOMINAL_EXCHANGE_RATES from
 * source "Excel". The row holds a territory, a financial year and three currency values, all as
 * text in the nested structure, rendered through MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class NominalExchangeRates : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Rates are strings, so a value such as "1.25" is stored unparsed and its format is up to
        /// the caller.
        /// </summary>
        public class NominalExchangeRatesStructure : ILogStructure
        {
            public string Territory { get; set; }

            public string FinancialYear { get; set; }      

            public string Gbp { get; set; }

            public string Aud { get; set; }

            public string Usd { get; set; }


        }

        public NominalExchangeRates(NominalExchangeRatesStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Positional order is territory, financial year, then GBP, AUD and USD; omitted arguments
        /// become null.
        /// </summary>
        public NominalExchangeRates(string territory = null, string financialYear = null, string gbp = null, string aud = null, string usd = null)
        {

            LogStructure = new NominalExchangeRatesStructure
            {
                Territory = territory,
                FinancialYear = financialYear,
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

        public static TypeEnum LogType = TypeEnum.NOMINAL_EXCHANGE_RATES;

        public static string Source = "Excel";

    }
}
