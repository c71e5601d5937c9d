/*
 * Registers the rulesPatch mutation. It takes a required list of rule patches and sends them to
 * IPatchRules as one PatchRulesCommand, wrapping the whole resolution in a tracing activity.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CommandHandlers;


namespace Dorlavex.Rebates.API.Mutations
{
    public class PatchRules
        : IMutation
    {
        /// <summary>
        /// Passed to Tracing as the class part of the activity name.
        /// </summary>
        const string ClassName = "PatchRules";
        const string PatchesArgument = "patches";

        readonly ILifetimeScope _lifetimeScope;


        public PatchRules(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }


        public void AddAsField(RebatesMutations rebatesMutations)
        {
            rebatesMutations.Field<NonNullGraphType<OutputTypes.PatchRulesResult>>("rulesPatch")
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<PatchRuleInput>>>>(PatchesArgument)
                .ResolveAsync(async context =>
                {
                    // The activity is disposed at the end of the lambda, so it spans scope
                    // creation, handler resolution and the full handler call.
                    using var resolveAsyncActivity = Tracing.StartActivityWithMethodName(ClassName, "ResolveAsync");

                    // The child scope is disposed asynchronously after the handler has finished.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<IPatchRules>();

                    // Items arrive as RulePatch values built by PatchRuleInput.ParseDictionary.
                    var command = new PatchRulesCommand(context.GetArgument<List<RulePatch>>(PatchesArgument));

                    return await handler.HandleAsync(command);
                });
        }
    }
}
