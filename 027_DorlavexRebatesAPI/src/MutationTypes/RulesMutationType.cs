/*
 * Exposes cloneRules, which passes the given rule ids to an ICloneRules handler in a child Autofac
 * scope. It returns the handler's result as a list of rules.
 */
using Dorlavex.Rebates.API.InputTypes;
using Autofac;
using GraphQL;
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;
using QueryType = Dorlavex.Rebates.API.QueryTypes.Rule;
using System.Linq;

namespace Dorlavex.Rebates.API.MutationTypes
{
    public sealed class RulesMutationType : GraphQL.Types.ObjectGraphType
    {
        public RulesMutationType(ILifetimeScope lifetimeScope)
        {
            Field<ListGraphType<QueryType>>("cloneRules")
               .Argument<NonNullGraphType<RulesInputType>>("ruleIds")
               .ResolveAsync(async context =>
               {
                   await using var scope = lifetimeScope.BeginLifetimeScope();
                   var commandHandler = scope.Resolve<ICloneRules>();
                   var inputData = context.GetArgument<RulesInputType>("ruleIds");
                   var commandResult = await commandHandler.HandleAsync(new CloneRulesCommand(inputData.RuleIds));
                   // ToList runs before the scope is disposed, so any deferred sequence from the
                   // handler is enumerated while its dependencies are still alive.
                   return commandResult.ToList();
               });
        }
    }
}
