namespace Dorlavex.Rebates.Domain.CQS
{
    /// <summary>
    /// Marks a query object and names the type of result its handler returns.
    /// </summary>
    public interface IQuery<TResult>
    {
    }
}
