/*
 * Two enums with no explicit values, so members number from zero in declared order and reordering
 * changes those numbers. SyncSource appears only among the request types, not the node types.
 */
namespace Dorlavex.Master.DataProvenance
{
	public enum DependencyNodeType
	{
		SyncView,
		SyncItem,
		Database,
		UnknownSql,
		MissingDependency,
		Error,
		PostSyncActionView,
		Undefined,
	}

	public enum DependencyRequestType
	{
		SyncView,
		SyncItem,
		SyncSource,
		Database
	}
}
