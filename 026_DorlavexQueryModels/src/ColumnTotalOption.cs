namespace Dorlavex.QueryModels
{
    /// <summary>
    /// What the total row shows for a custom column: nothing, the value worked out by the query
    /// (Static), or a calculation over the column's rows.
    /// </summary>
    public enum ColumnTotalOption
    {
        None,
        Static,
        Sum,
        Average,
        Mean,
        Median,
        Min,
        Max,
        Mode
    }
}
