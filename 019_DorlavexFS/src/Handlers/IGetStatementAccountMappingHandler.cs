using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// Finds the statement row an account code is mapped to (null when unmapped).
    /// </summary>
    public interface IGetStatementAccountMappingHandler : IQueryHandler<GetStatementAccountMappingQuery, string>
    {
    }
}
