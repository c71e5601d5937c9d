/*
 * Exposes a rule restriction to GraphQL and adds a derived BasedOnName field holding the display
 * name of the entity the restriction is based on. Names are fetched in batches keyed by rule ID
 * plus dimension and code, through a handler resolved in a fresh child scope.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Autofac;

using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;

using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.QueryHandlers;

namespace Dorlavex.Rebates.API.QueryTypes
{
  public sealed class RestrictionType : ObjectGraphType<Restriction>
  {
    private readonly ILifetimeScope _lifetimeScope;

    public RestrictionType(ILifetimeScope lifetimeScope, IDataLoaderContextAccessor accessor)
    {
      _lifetimeScope = lifetimeScope;
      Field(x => x.BasedOnCode);
      Field(x => x.BasedOnDimension);
      Field<StringGraphType>("BasedOnName")
        .Resolve(context =>
        {
          var dimension = context.Source.BasedOnDimension;
          var code = context.Source.BasedOnCode;

          // Without both a dimension and a code there is no entity to name, so the field is null
          // and nothing joins the batch.
          if (string.IsNullOrWhiteSpace(dimension) || string.IsNullOrWhiteSpace(code))
          {
            return null;
          }

          // The rule ID is part of the key, so the same dimension and code under two different
          // rules are looked up as separate entries.
          return accessor.Context.GetOrAddBatchLoader<EntityIdentifierWithRuleId, string>(
              "GetEntityNamesWithRuleIdsAsync",
              GetEntityNamesWithRuleIdsAsync)
            .LoadAsync(new EntityIdentifierWithRuleId(
              context.Source.RebateID,
              new EntityIdentifier(dimension, code)));
        });
    }

    private async Task<IDictionary<EntityIdentifierWithRuleId, string>>
      GetEntityNamesWithRuleIdsAsync(
      IEnumerable<EntityIdentifierWithRuleId> entityIdentifiers)
    {
      await using var scope = _lifetimeScope.BeginLifetimeScope();
      return await scope.Resolve<IGetEntityNamesByRuleIds>()
        .HandleAsync(new GetEntityNamesByRuleIdsQuery(entityIdentifiers));
    }
  }
}
