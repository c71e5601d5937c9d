namespace Shared.CQS
{
    /// <summary>
    /// Answers one kind of query. Queries read state and change nothing.
    /// </summary>
    public interface IQueryHandler<TQuery, TResult>
    {
        TResult Handle(TQuery query);
    }
}
