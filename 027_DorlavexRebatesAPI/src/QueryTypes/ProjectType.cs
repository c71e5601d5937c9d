/*
 * Exposes a project to GraphQL and fills its Rules and Groups lists through batch data loaders, so
 * all projects in one request share one query per list. Each loader is keyed by project ID and
 * calls a query handler resolved from a fresh child lifetime scope.
 */
using GraphQL;
using GraphQL.DataLoader;

using Dorlavex.Rebates.Domain.QueryHandlers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Autofac;
using Dorlavex.Rebates.Domain.Entities;

using GraphQL.Types;

namespace Dorlavex.Rebates.API.QueryTypes
{
  public sealed class ProjectType : ObjectGraphType<Project>
  {
    private readonly ILifetimeScope _lifetimeScope;

    public ProjectType(ILifetimeScope lifetimeScope, IDataLoaderContextAccessor accessor)
    {
      _lifetimeScope = lifetimeScope;
      Field<int>("Id", p => p.ID);
      Field(x => x.Name);
      Field(x => x.ModifiedOn, true);
      Field(x => x.ModifiedBy);
      // The loader is kept in the request's DataLoader context under this name, so every project
      // in the response adds its ID to the same batch instead of running its own query.
      Field<ListGraphType<Rule>>("Rules")
        .Resolve(context => accessor.Context
          .GetOrAddCollectionBatchLoader<int, Domain.Entities.Rule>("GetRulesByProjectIdsAsync", GetRulesByProjectIdsAsync)
          .LoadAsync(context.Source.ID));
        Field<ListGraphType<GroupType>>("Groups")
        .Resolve(context => accessor.Context
          .GetOrAddCollectionBatchLoader<int, Group>("GetGroupsByProjectIdsAsync", GetGroupsByProjectIdsAsync)
          .LoadAsync(context.Source.ID));
    }

    private async Task<ILookup<int, Group>> GetGroupsByProjectIdsAsync(
      IEnumerable<int> projectIds)
    {
      // Each batch gets its own scope, disposed once the handler's task finishes, so the handler's
      // services don't outlive the call.
      await using var scope = _lifetimeScope.BeginLifetimeScope();
      return await scope.Resolve<IGetGroupsByProjects>()
        .HandleAsync(new GetGroupsByProjectsQuery(projectIds));
    }

    private async Task<ILookup<int, Domain.Entities.Rule>> GetRulesByProjectIdsAsync(
      IEnumerable<int> projectIds)
    {
      await using var scope = _lifetimeScope.BeginLifetimeScope();
      return await scope.Resolve<IGetRulesByProjects>()
        .HandleAsync(new GetRulesByProjectsQuery(projectIds));
    }
  }
}
