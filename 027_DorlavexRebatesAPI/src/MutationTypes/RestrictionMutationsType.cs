/*
 * Exposes two mutation fields, setIncludesOnRule and setExcludesOnRule, which share one input type
 * and one command type. Each maps the input restrictions to domain Restriction entities and runs
 * its handler in a child Autofac scope. It then returns the rule's current list, read back through
 * a separate query in the same scope.
 */
using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.API.QueryTypes;
using Autofac;
using GraphQL;
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.QueryHandlers;
using System.Linq;

namespace Dorlavex.Rebates.API.MutationTypes
{
    public sealed class RestrictionMutationsType : GraphQL.Types.ObjectGraphType
    {
        public RestrictionMutationsType(ILifetimeScope lifetimeScope)
        {
            // The result is the full inclusion list as read after the write, not just the
            // restrictions that were sent in.
            Field<ListGraphType<RestrictionType>>("setIncludesOnRule")
                .Argument<NonNullGraphType<SetRestrictionsOnRuleType>>("inclusions")
                .ResolveAsync(async context =>
                {
                    await using var scope = lifetimeScope.BeginLifetimeScope();
                    var setInclusionsOnRule = scope.Resolve<ISetIncludesOnRule>();
                    var getInclusionsByRule = scope.Resolve<IGetInclusionsByRule>();
                    var inputData = context.GetArgument<SetRestrictionsOnRuleType>("inclusions");
                    // Only the handler interface resolved above marks these restrictions as
                    // inclusions. The command is the same type that the exclusion field sends.
                    await setInclusionsOnRule.HandleAsync(new SetRestrictionsOnRuleCommand(inputData.RuleId, inputData.Restrictions.Select(data => new Domain.Entities.Restriction
                    {
                        BasedOnCode = data.BasedOnCode,
                        BasedOnDimension = data.BasedOnDimension
                    })));
                    return await getInclusionsByRule.HandleAsync(new GetInclusionsByRuleQuery(inputData.RuleId));
                });
            // Mirrors setIncludesOnRule, differing only in the argument name, the handler, and the
            // query used to read the list back.
            Field<ListGraphType<RestrictionType>>("setExcludesOnRule")
                .Argument<NonNullGraphType<SetRestrictionsOnRuleType>>("exclusions")
                .ResolveAsync(async context =>
                {
                    await using var scope = lifetimeScope.BeginLifetimeScope();
                    var excludesOnRuleCommandHandler = scope.Resolve<ISetExcludesOnRule>();
                    var getExclusionsByRule = scope.Resolve<IGetExclusionsByRule>();
                    var exclusionData = context.GetArgument<SetRestrictionsOnRuleType>("exclusions");
                    await excludesOnRuleCommandHandler.HandleAsync(new SetRestrictionsOnRuleCommand(exclusionData.RuleId, exclusionData.Restrictions.Select(data => new Domain.Entities.Restriction
                    {
                        BasedOnCode = data.BasedOnCode,
                        BasedOnDimension = data.BasedOnDimension
                    })));

                    // Awaiting the command first ensures this query sees the exclusions just set.
                    return await getExclusionsByRule.HandleAsync(new GetExclusionsByRuleQuery(exclusionData.RuleId));
                });
        }
    }
}
