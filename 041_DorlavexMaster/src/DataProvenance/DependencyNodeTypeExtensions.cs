/*
 * Maps a dependency node type to its request type for the three types that have one (SyncView,
 * SyncItem, Database); every other type yields an empty Maybe.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.DataProvenance;

public static class DependencyNodeTypeExtensions
{
    public static Maybe<DependencyRequestType> ToDependencyRequestType(this DependencyNodeType self)
    {
        return self switch
        {
            DependencyNodeType.SyncView => DependencyRequestType.SyncView,
            DependencyNodeType.SyncItem => DependencyRequestType.SyncItem,
            DependencyNodeType.Database => DependencyRequestType.Database,
            _ => Maybe<DependencyRequestType>.None,
        };
    }
}
