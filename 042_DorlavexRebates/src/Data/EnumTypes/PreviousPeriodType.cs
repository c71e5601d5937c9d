namespace Dorlavex.Rebates.Data.EnumTypes
{
    /// <summary>
    /// The previous-period basis a rebate audit records for the header's bracket calculation type.
    /// </summary>
    public enum PreviousPeriodType
    {
        SamePeriodLastYear,
        LastYear,
        CurrentYearValue
    }
}
