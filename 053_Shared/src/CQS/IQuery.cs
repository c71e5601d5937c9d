namespace Shared.CQS
{
    /// <summary>
    /// Marks a query object and names the type its handler returns.
    /// </summary>
    public interface IQuery<TResult>
    {
    }
}
