namespace Dorlavex.Query
{
    /// <summary>
    /// The result of running a query.
    /// </summary>
    public interface IQueryResult
    {
    }
}
