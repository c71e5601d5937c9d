/*
 * Query contract for TResponse-returning queries that also exposes the item ID they target.
 */
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Item;

public interface IQueryWithItemID<TResponse> : IQuery<TResponse>
{
	int ItemID { get; }
}
