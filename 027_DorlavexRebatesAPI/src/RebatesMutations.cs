/*
 * Builds the root mutation type from four namespace fields grouping rule, group, restriction and
 * bracket mutations, and seven injected mutation objects that each add their own field to this
 * type.
 */
using GraphQL.Types;

using Dorlavex.Rebates.API.Mutations;
using Dorlavex.Rebates.API.MutationTypes;

namespace Dorlavex.Rebates.API
{
  public sealed class RebatesMutations : ObjectGraphType
  {
    public RebatesMutations(
      CreateRules createRules,
      DeleteRules deleteRules,
      PatchRules patchRules,
      CreateComments createComments,
      UpdateComments updateComments,
      DeleteComments deleteComments,
      DeleteUnpostedTransactions deleteUnpostedTransactions)
    {
      // Each namespace field resolves to an empty object, which only gives its nested mutation
      // fields a non-null parent to run under.
      Field<RulesMutationType>("rules")
        .Resolve(_ => new { });

      Field<GroupMutationsType>("groups")
        .Resolve(_ => new { });

      Field<RestrictionMutationsType>("restrictions")
        .Resolve(_ => new { });

      Field<BracketMutationsType>("brackets")
        .Resolve(_ => new { });

      createRules.AddAsField(this);
      deleteRules.AddAsField(this);
      patchRules.AddAsField(this);
      createComments.AddAsField(this);
      updateComments.AddAsField(this);
      deleteComments.AddAsField(this);
      deleteUnpostedTransactions.AddAsField(this);
    }
  }
}
