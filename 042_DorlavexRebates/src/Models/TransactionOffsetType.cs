namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Unit of a schedule's transaction start or end offset.
    /// </summary>
    public enum TransactionOffsetType
    {
        Months = 0,
        Years = 1
    }
}
