/*
 * A flat summary row of a posted calculation for one rebate bracket, with its transaction months,
 * transaction amount and quantity, and the percentage, fixed and total rebate amounts. Most fields
 * are nullable, so absent values stay null.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class PostedResultSummaryForBracket
    {
        public int Id { get; set; }
        public int RebateId { get; set; }
        public int CalculationId { get; set; }
        public string Bracket { get; set; }
        public string Description { get; set; }
        public DateTime? CalculationDate { get; set; }
        public DateTime? TransactionStartMonth { get; set; }
        public DateTime? TransactionEndMonth { get; set; }
        public decimal? TransactionAmount { get; set; }
        public decimal? TransactionQuantity { get; set; }
        public decimal? PercentageAmount { get; set; }
        public decimal? FixedAmount { get; set; }
        public decimal? TotalAmount { get; set; }
    }
}
