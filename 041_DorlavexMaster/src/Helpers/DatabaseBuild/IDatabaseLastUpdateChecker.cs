/*
 * Works on a database's dependency graph: it tries to add triggers to the graph and checks whether
 * any dependency changed since the last build.
 */
using Dorlavex.Master.DataProvenance;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IDatabaseLastUpdateChecker
    {
        bool TryAddTriggersToDependencies(int databaseId, Graph<Dependency> dbUsesWhat);
        bool AnyDependencyUpdatedSinceLastBuild(int databaseId, Graph<Dependency> dbUsesWhat);
    }
}
