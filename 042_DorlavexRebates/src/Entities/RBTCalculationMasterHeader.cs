/*
 * Entity for the result of one master header within one calculation. It holds transaction totals;
 * percentage, fixed and total rebate amounts; the current and next bracket with progress figures;
 * posting and deletion stamps; and the cumulative period covered.
 */
using System;

namespace Dorlavex.Rebates.Entities
{
    public class RBTCalculationMasterHeader
    {
        /// <summary>
        /// The delete handler reaches a setup's rows through RBTCalculation.SetupID.
        /// </summary>
        public int CalculationID { get; set; }

        public int MasterHeaderID { get; set; }

        public string Error { get; set; }

        public decimal? TransactionAmount { get; set; }

        public decimal? TransactionQuantity { get; set; }

        public decimal? PercentageAmount { get; set; }

        public decimal? FixedAmount { get; set; }

        public decimal? TotalAmount { get; set; }

        public bool? IsPosted { get; set; }

        public bool? IsZeroRow { get; set; }

        /// <summary>
        /// The delete handler only stamps rows whose PostedDate is null, so posted results keep
        /// their DeletedDate empty.
        /// </summary>
        public DateTime? PostedDate { get; set; }

        public string PostedBy { get; set; }

        public string CurrentBracket { get; set; }

        public decimal? PercentageOfBracket { get; set; }

        public decimal? DistanceToNextBracket { get; set; }

        public decimal? MinRebateOnNextBracket { get; set; }

        public string BasedOn { get; set; }

        public string NextBracket { get; set; }

        public decimal? MaxRebateOnCurrentBracket { get; set; }

        public decimal? ActualSpend { get; set; }

        public decimal? CurrentRebateAmount { get; set; }

        /// <summary>
        /// A calculation gets its own DeletedDate only once every one of its rows here has this
        /// stamp.
        /// </summary>
        public DateTime? DeletedDate { get; set; }

        public string DeletedBy { get; set; }

        public DateTime? CumulativePeriodStart { get; set; }

        public DateTime? CumulativePeriodEnd { get; set; }

        public int ID { get; set; }

        public bool? IsLastPeriodInCalculation { get; set; }

        public virtual RBTCalculation RBTCalculation { get; set; }

        public virtual RBTMasterHeader RBTMasterHeader { get; set; }
    }
}
