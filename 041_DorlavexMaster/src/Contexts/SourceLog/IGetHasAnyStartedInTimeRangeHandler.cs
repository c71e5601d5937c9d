using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog
{
    /// <summary>
    /// Tells whether any sync run started within a time range.
    /// </summary>
    public interface IGetHasAnyStartedInTimeRangeHandler : IQueryHandler<GetHasAnyStartedInTimeRangeHandler.Query, bool>
    {
    }
}
