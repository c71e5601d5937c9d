/*
 * A flat summary row of an unposted calculation for one rebate bracket. Besides the transaction
 * months, amount and quantity and the percentage, fixed and total rebate amounts, it carries the
 * rebate name and an Error text. Most values are nullable.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class UnpostedResultSummaryForBracket
    {
        public int Id { get; set; }
        public int RebateId { get; set; }
        public string Name { get; set; }
        public int CalculationId { get; set; }
        public string Bracket { get; set; }
        public string Description { get; set; }
        public DateTime? CalculationDate { get; set; }
        public string Error { get; set; }
        public DateTime? TransactionStartMonth { get; set; }
        public DateTime? TransactionEndMonth { get; set; }
        public decimal? TransactionAmount { get; set; }
        public decimal? TransactionQuantity { get; set; }
        public decimal? PercentageAmount { get; set; }
        public decimal? FixedAmount { get; set; }
        public decimal? TotalAmount { get; set; }
    }
}
