/*
 * Flat model of one master header's figures within a calculation: spend, transaction totals and
 * rebate amounts, the current and next bracket held as text with the distance and amounts between
 * them, and the bounds of its cumulative period. Numeric and date values are nullable, so absent
 * figures read as null rather than zero.
 */
using System;

namespace Dorlavex.Rebates.Models;

public class CalculationMasterHeader
{
    #region Properties

    public decimal? ActualSpend { get; set; }

    public string BasedOn { get; set; }

    public int CalculationID { get; set; }

    public string CurrentBracket { get; set; }

    public decimal? CurrentRebateAmount { get; set; }

    public string DeletedBy { get; set; }

    public DateTime? DeletedDate { get; set; }

    public decimal? DistanceToNextBracket { get; set; }

    public decimal? FixedAmount { get; set; }

    public bool IsZeroRow { get; set; }
        

    public DateTime? CumulativePeriodStart { get; set; }

    public DateTime? CumulativePeriodEnd { get; set; }

    public bool IsLastPeriodInCalculation { get; set; }
        
    public int MasterHeaderID { get; set; }

    public decimal? MaxRebateOnCurrentBracket { get; set; }

    public decimal? MinRebateOnNextBracket { get; set; }

    public string NextBracket { get; set; }

    public decimal? PercentageAmount { get; set; }

    public decimal? PercentageOfBracket { get; set; }

    public decimal? TotalAmount { get; set; }

    public decimal? TransactionAmount { get; set; }

    public decimal? TransactionQuantity { get; set; }
    #endregion
}
