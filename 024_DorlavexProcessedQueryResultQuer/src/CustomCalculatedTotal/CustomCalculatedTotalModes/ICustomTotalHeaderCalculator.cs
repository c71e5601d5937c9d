namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal.CustomCalculatedTotalModes
{
    /// <summary>
    /// Accumulates a column's values and gives the custom total shown in the header row.
    /// </summary>
    public interface ICustomTotalHeaderCalculator
    {
        void AddValue(double value);

        CalculatedTotalResult GetTotal();
    }
}
