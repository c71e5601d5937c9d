namespace Dorlavex.Rebates.Helpers
{
    /// <summary>
    /// The amounts a row of a project's transaction detail table (RBTPostedTransactionDetail_n,
    /// RBTUnpostedTransactionDetail_n) holds; its member names are the table's column names.
    /// </summary>
    public interface ITableTransaction
    {
        decimal? PercentageBasedAmount { get; }
        decimal? FixedAmount { get; }
        decimal? BracketSplitPercentage { get; }
    }
}
