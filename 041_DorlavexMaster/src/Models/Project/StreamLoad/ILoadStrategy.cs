/*
 * Exposes the target and staging table names as read-only strings.
 */
namespace Dorlavex.Master.Models.Project.StreamLoad
{
    internal interface ILoadStrategy
	{
		string TargetTableName { get; }
		string StagingTableName { get; }
	}
}
