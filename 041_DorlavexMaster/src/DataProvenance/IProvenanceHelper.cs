/*
 * Builds dependency graphs in both directions for a node chosen by request type and ID. WhereUsed
 * returns what depends on the node and UsesWhat returns what the node depends on, both shaped by
 * DependencyGraphOptions.
 */
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Contexts.Solutions;
using Dorlavex.Sync.Entities;
using Shared.Exceptions;

namespace Dorlavex.Master.DataProvenance;

public interface IProvenanceHelper
{
    Graph<Dependency> WhereUsed(DependencyRequestType nodeType, int id, DependencyGraphOptions options);
    Graph<Dependency> UsesWhat(DependencyRequestType type, int id, DependencyGraphOptions options);
}
