namespace Dorlavex.QueryModels.Sorting.ColumnDescriptions
{
    /// <summary>
    /// How a described column's period is set.
    /// </summary>
    public enum DescriptionPeriodType
    {
        Base,
        Period,
        Period1,
        Period2,
        IndependantStart,
        IndependantEnd
    }
}
