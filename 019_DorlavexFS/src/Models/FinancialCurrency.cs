/*
 * Model of a database's currency settings: reporting and local measures, the reporting currency, a
 * translation reserve code and a per-entity currency dictionary; in validation results it is
 * identified by ID alone.
 */
using Dorlavex.FS.Validation;
using System.Collections.Generic;

namespace Dorlavex.FS.Models
{
    public class FinancialCurrency : IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        public int DatabaseID { get; set; }
        /// <summary>
        /// Starts empty rather than null; the mapping profile stores this dictionary as JSON text
        /// on the entity.
        /// </summary>
        public IDictionary<string, string> DimensionEntityCurrencies { get; set; } = new Dictionary<string, string>();
        public string ReportingMeasure { get; set; }
        public string ReportingCurrency { get; set; }
        public string LocalMeasure { get; set; }
        public string LocalDimension { get; set; }
        public string TranslationReserveCode { get; set; }

        public string GetIdentifier()
        {
            return $"{ID}";
        }
    }
}
