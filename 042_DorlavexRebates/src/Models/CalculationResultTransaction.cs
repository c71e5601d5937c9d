/*
 * Adds rebate amounts and a split ratio to a transaction; the ratio is a fraction that is later
 * written multiplied by 100.
 */
namespace Dorlavex.Rebates.Models;

public class CalculationResultTransaction : CalculationTransaction
{
    #region Properties

    public decimal? PercentageRebateAmount { get; set; }

    public decimal? FixedRebateAmount { get; set; }

    public decimal? SplitRatio { get; set; }

    #endregion
}
