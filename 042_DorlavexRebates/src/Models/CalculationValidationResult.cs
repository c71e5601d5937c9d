namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Outcome of checking a calculation's transaction dates against its rule's dates.
    /// </summary>
    public enum CalculationValidationResult
    {
        OK,
        OutsidePeriod,
        PeriodTooLong,
        WarningInvalidTransactionStartAndEndDate,
        WarningInvalidTransactionStartDate,
        WarningInvalidTransactionEndDate,
        CalculationPeriodCanNotSpanMoreThan12MonthsIfCumulativePeriodIsYear
    }
}
