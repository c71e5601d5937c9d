/*
 * Holds the same five text fields as NominalExchangeRates but is tagged
 * NOMINAL_EXCHANGE_RATES_ORIGINAL. The two kinds of row are kept apart by type while sharing the
 * source "Excel".
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class NominalExchangeRatesOriginal : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// This is a separate nested type with identical members, so a
        /// NominalExchangeRatesStructure cannot be passed to this class's structure constructor.
        /// </summary>
        public class NominalExchangeRatesOriginalStructure : ILogStructure
        {
            public string Territory { get; set; }

            public string FinancialYear { get; set; }      

            public string Gbp { get; set; }

            public string Aud { get; set; }

            public string Usd { get; set; }


        }

        /// <summary>
        /// Keeps the given object itself, so edits made after construction reach the payload.
        /// </summary>
        public NominalExchangeRatesOriginal(NominalExchangeRatesOriginalStructure properties)
        {
            LogStructure = properties;
        }

        public NominalExchangeRatesOriginal(string territory = null, string financialYear = null, string gbp = null, string aud = null, string usd = null)
        {

            LogStructure = new NominalExchangeRatesOriginalStructure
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

        /// <summary>
        /// Besides the type names, this value is the only difference from NominalExchangeRates.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.NOMINAL_EXCHANGE_RATES_ORIGINAL;

        public static string Source = "Excel";

    }
}
