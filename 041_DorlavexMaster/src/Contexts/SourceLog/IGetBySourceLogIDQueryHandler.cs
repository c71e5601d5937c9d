using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog
{
    /// <summary>
    /// Loads one sync-run log by ID.
    /// </summary>
    public interface IGetBySourceLogIDQueryHandler : IQueryHandler<GetBySourceLogIDQuery, Models.SourceLog>
    {
    }
}
