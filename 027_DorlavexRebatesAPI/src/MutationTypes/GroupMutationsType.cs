/*
 * Exposes setGroupsOnRule. Within one child Autofac scope, it runs the ISetGroupsOnRule command
 * with the rule id and group names and discards that command's result. It then loads the rule
 * through IGetRuleById and returns it.
 */
using Dorlavex.Rebates.API.InputTypes;
using Autofac;
using GraphQL;
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.QueryHandlers;
using QueryType = Dorlavex.Rebates.API.QueryTypes.Rule;

namespace Dorlavex.Rebates.API.MutationTypes
{
    public sealed class GroupMutationsType : GraphQL.Types.ObjectGraphType
    {
        public GroupMutationsType(ILifetimeScope lifetimeScope)
        {
            Field<QueryType>("setGroupsOnRule")
                .Argument<NonNullGraphType<SetGroupsOnRuleInputType>>("groups")
                .ResolveAsync(async context =>
                {
                    await using var scope = lifetimeScope.BeginLifetimeScope();
                    var setGroupsOnRuleCommandHandler = scope.Resolve<ISetGroupsOnRule>();
                    var getRuleById = scope.Resolve<IGetRuleById>();
                    var inputData = context.GetArgument<SetGroupsOnRuleInputType>("groups");
                    await setGroupsOnRuleCommandHandler.HandleAsync(new SetGroupsOnRuleCommand(inputData.RuleId, inputData.GroupNames));

                    // The query runs after the command has completed, so the returned rule
                    // reflects the groups just written.
                    return await getRuleById.HandleAsync(new GetRuleByIdQuery(inputData.RuleId));
                });
        }
    }
}
