/*
 * A calculated rebate transaction that has not been posted yet. It is keyed by UnpostedID and tied
 * to its calculation, rebate header and rebate detail, and it can also hold a bracket detail,
 * percentage and fixed amounts, transaction values, retrospective settings and a cumulative
 * period. TransactionDetails holds a DataTable that is visible only inside this assembly.
 */
using System;
using System.Data;

namespace Dorlavex.Rebates.Entities
{
    public class RBTUnpostedTransaction : ITransaction
    {
        public int UnpostedID { get; set; }
        public int CalculationID { get; set; }
        public int MasterID { get; set; }
        public int MasterDetailID { get; set; }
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
        internal DataTable TransactionDetails { get; set; }
    }
}
