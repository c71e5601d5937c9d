/*
 * A flat summary row of a posted calculation for one rebate rule, with calculation details,
 * transaction months, amount and quantity, and the percentage, fixed and total rebate amounts.
 * Unlike the bracket summary, its transaction months are not nullable, and IsZeroRow is an
 * optional flag.
 */
using System;

namespace Dorlavex.Rebates.Models
{
    public class PostedResultSummaryForRule
    {
        public int Id { get; set; }
        public string UniqueId { get; set; }
        public string Rebate { get; set; }
        public int CalculationId { get; set; }
        public DateTime? CalculationDate { get; set; }
        public string CalculationDescription { get; set; }
        public DateTime TransactionStartMonth { get; set; }
        public DateTime TransactionEndMonth { get; set; }
        public decimal? TransactionAmount { get; set; }
        public decimal? TransactionQuantity { get; set; }
        public decimal? PercentageAmount { get; set; }
        public decimal? FixedAmount { get; set; }
        public decimal? TotalAmount { get; set; }
        public bool? IsZeroRow { get; set; }
    }
}
