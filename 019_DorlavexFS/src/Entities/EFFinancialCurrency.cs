/*
 * Maps a row of fs.FinancialCurrency: per-database settings that name the reporting and local
 * measures and currencies, the local dimension, the entity currencies and a translation reserve
 * code, all as optional strings with no length limit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.FinancialCurrency")]
    public class EFFinancialCurrency
    {
        public int ID { get; set; }

        public int DatabaseID { get; set; }

        public string ReportingMeasure { get; set; }

        public string ReportingCurrency { get; set; }

        public string LocalMeasure { get; set; }

        public string LocalDimension { get; set; }

        public string DimensionEntityCurrencies { get; set; }

        public string TranslationReserveCode { get; set; }
    }
}
