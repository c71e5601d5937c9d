/*
 * One flat row per calculation master header, as returned by the unposted transactions query.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class UnpostedTransactionRuleSummary
    {
        public DateTime? CalculationDate { get; set; }
        public string CalculationDescription { get; set; }
        public int CalculationID { get; set; }
        public string Error { get; set; }
        public decimal? FixedAmount { get; set; }
        /// <summary>
        /// Copied from MasterHeaderID, so it is the same value as the part of UniqueID after the
        /// colon.
        /// </summary>
        public int ID { get; set; }
        public bool? IsZeroRow { get; set; }
        public decimal? PercentageAmount { get; set; }
        public string Rebate { get; set; }
        public decimal? TotalAmount { get; set; }
        public decimal? TransactionAmount { get; set; }
        public DateTime TransactionEndMonth { get; set; }
        public decimal? TransactionQuantity { get; set; }
        public DateTime TransactionStartMonth { get; set; }
        /// <summary>
        /// Built as CalculationID, a colon, then ID, for example "12:345".
        /// </summary>
        public string UniqueID { get; set; }
    }
}
