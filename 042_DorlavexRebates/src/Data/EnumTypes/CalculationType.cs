namespace Dorlavex.Rebates.Data.EnumTypes
{
    /// <summary>
    /// The calculation type a rebate audit records: header CalculationTypeID 0 is an amount on the
    /// value, anything else a percentage on the volume.
    /// </summary>
    public enum CalculationType
    {
        ValueBasesAmount = 0,
        BasedVolumePercentage = 1
    }
}
