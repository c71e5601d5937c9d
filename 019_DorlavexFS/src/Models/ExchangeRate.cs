/*
 * Models for exchange rates and for the settings that drive an exchange rate sync. ExchangeRate
 * identifies itself in validation results by its currency pair and date.
 * ExchangeRateSyncSourceConfig is stored as a JSON setting string; Serialize writes it with
 * camel-case names, and FromSetting reads it back with default Newtonsoft settings. Deconstruct
 * lets callers unpack every setting at once.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Dorlavex.FS.Validation;
using System;
using System.Collections.Generic;

namespace Dorlavex.FS.Models
{
    public class ExchangeRate : IIdentifiableInValidationResult
    {
        public DateTime Date { get; set; }
        public string FromCurrency { get; set; }
        public string ToCurrency { get; set; }
        public decimal Rate { get; set; }

        public string GetIdentifier()
        {
            // Date is formatted with the current culture, so the same rate can yield different
            // identifiers on machines with different culture settings.
            return string.Format("{0}-{1}-{2}", FromCurrency, ToCurrency, Date);
        }
    }

    public class CommonSourceData
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class ExchangeRateSyncSourceConfig
    {
        public CommonSourceData Source { get; set; }
        public CommonSourceData Item { get; set; }
        public string ReportingCurrency { get; set; }
        public IDictionary<int, string> FromCurrencies { get; set; }
        
        public bool BaseIsReportingCurrency { get; set; }
        public int DateIndex { get; set; }

        /// <summary>
        /// Allows tuple-style unpacking, as in var (source, item, currency, fromCurrencies,
        /// baseIsReporting, dateIndex) = config, in the order of the out parameters.
        /// </summary>
        public void Deconstruct(out CommonSourceData source, out CommonSourceData item, out string reportingCurrency,
            out IDictionary<int, string> fromCurrencies, out bool baseIsReportingCurrency, out int dateIndex)
        {
            source = Source;
            item = Item;
            reportingCurrency = ReportingCurrency;
            fromCurrencies = FromCurrencies;
            baseIsReportingCurrency = BaseIsReportingCurrency;
            dateIndex = DateIndex;
        }

        /// <summary>
        /// Newtonsoft matches property names without regard to case, so the camel-case names
        /// written by Serialize read back into these Pascal-case properties.
        /// </summary>
        public static ExchangeRateSyncSourceConfig FromSetting(string settingValue)
        {
            return JsonConvert.DeserializeObject<ExchangeRateSyncSourceConfig>(settingValue);
        }

        /// <summary>
        /// The camel-case resolver renames properties, so ReportingCurrency is written as
        /// "reportingCurrency"; the integer keys of FromCurrencies are written as strings and
        /// parsed back on read.
        /// </summary>
        public static string Serialize(ExchangeRateSyncSourceConfig setting)
        {
            return JsonConvert.SerializeObject(setting, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
