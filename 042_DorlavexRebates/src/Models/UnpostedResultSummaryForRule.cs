namespace Dorlavex.Rebates.Models
{
    using System;

    /// <summary>
    /// Represents a summary of the unposted transactions and calculations for a rebate rule.
    /// </summary>
    public class UnpostedResultSummaryForRule
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the unique row identifier.
        /// </summary>
        /// <value>
        /// The unique row identifier.
        /// </value>
        public string UniqueId { get; set; }

        /// <summary>
        /// Gets or sets the rebate.
        /// </summary>
        /// <value>
        /// The rebate.
        /// </value>
        public string Rebate { get; set; }

        /// <summary>
        /// Gets or sets the calculation identifier.
        /// </summary>
        /// <value>
        /// The calculation identifier.
        /// </value>
        public int CalculationId { get; set; }

        /// <summary>
        /// Gets or sets the calculation date.
        /// </summary>
        /// <value>
        /// The calculation date.
        /// </value>
        public DateTime? CalculationDate { get; set; }

        /// <summary>
        /// Gets or sets the calculation description.
        /// </summary>
        /// <value>
        /// The calculation description.
        /// </value>
        public string CalculationDescription { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the transaction start month.
        /// </summary>
        /// <value>
        /// The transaction start month.
        /// </value>
        public DateTime TransactionStartMonth { get; set; }

        /// <summary>
        /// Gets or sets the transaction end month.
        /// </summary>
        /// <value>
        /// The transaction end month.
        /// </value>
        public DateTime TransactionEndMonth { get; set; }

        /// <summary>
        /// Gets or sets the transaction amount.
        /// </summary>
        /// <value>
        /// The transaction amount.
        /// </value>
        public decimal? TransactionAmount { get; set; }

        /// <summary>
        /// Gets or sets the transaction quantity.
        /// </summary>
        /// <value>
        /// The transaction quantity.
        /// </value>
        public decimal? TransactionQuantity { get; set; }

        /// <summary>
        /// Gets or sets the percentage amount.
        /// </summary>
        /// <value>
        /// The percentage amount.
        /// </value>
        public decimal? PercentageAmount { get; set; }

        /// <summary>
        /// Gets or sets the fixed amount.
        /// </summary>
        /// <value>
        /// The fixed amount.
        /// </value>
        public decimal? FixedAmount { get; set; }

        /// <summary>
        /// Gets or sets the total amount.
        /// </summary>
        /// <value>
        /// The total amount.
        /// </value>
        public decimal? TotalAmount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a zero row.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is zero row; otherwise, <c>false</c>.
        /// </value>
        public bool? IsZeroRow { get; set; }
    }
}
