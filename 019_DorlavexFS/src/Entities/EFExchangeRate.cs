/*
 * Maps a dated exchange rate from one currency to another, stored in fs.ExchangeRate.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.ExchangeRate")]
    public class EFExchangeRate
    {
        public int ID { get; set; }

        public DateTime Date { get; set; }

        public string FromCurrency { get; set; }

        public string ToCurrency { get; set; }

        /// <summary>
        /// FSEntities stores this with precision 18 and scale 6, so six decimal places are kept,
        /// e.g. 1.234567.
        /// </summary>
        public decimal Rate { get; set; }
    }
}
