namespace Shared.CQS
{
    /// <summary>
    /// A query handler that needs no query object.
    /// </summary>
    public interface IParameterlessQueryHandler<TResult>
    {
        TResult Handle();
    }
}
