/*
 * Entity for a posted transaction line implementing ITransaction. It ties a calculation, master
 * header, master detail and optional bracket detail to the transaction's amount, quantity, date
 * and pay/receive reference. It also holds the percentage and fixed rebate amounts and the
 * retrospective, pro-rata and cumulative-period settings that mirror those on the bracket header.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTPostedTransaction : ITransaction
    {

        public int PostedID { get; set; }

        public int CalculationID { get; set; }

        public int MasterID { get; set; }

        public int MasterDetailID { get; set; }

        /// <summary>
        /// Nullable, so a posted line can exist without a bracket detail.
        /// </summary>
        public int? BracketDetailID { get; set; }

        public decimal? PercentageAmount { get; set; }

        public decimal? FixedAmount { get; set; }

        public decimal? TransactionAmount { get; set; }

        public decimal? TransactionQTY { get; set; }

        public DateTime? TransactionDate { get; set; }

        public string PayReceiveLinkField { get; set; }

        public Guid? PayReceiveBasedOnID { get; set; }

        public bool Retrospective { get; set; }

        public bool ProRata { get; set; }

        public string RetrospectiveType { get; set; }

        public decimal? RetrospectiveThreshold { get; set; }

        public DateTime? CumulativePeriodStart { get; set; }

        public DateTime? CumulativePeriodEnd { get; set; }

        public virtual RBTCalculation RBTCalculation { get; set; }
    }
}
