/*
 * Query contract for TResponse-returning queries that also exposes the source log ID they target.
 */
using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog;

public interface IQueryWithSourceLogID<TResponse> : IQuery<TResponse>
{
    int SourceLogID { get; }
}
