/*
 * Registers the rulesCreate mutation. It takes a required list of rule inputs and passes all of
 * them to the ICreateRules handler as a single CreateRulesCommand.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;


namespace Dorlavex.Rebates.API.Mutations
{
    public class CreateRules
        : IMutation
    {
        const string RulesArgument = "rules";

        readonly ILifetimeScope _lifetimeScope;

        public CreateRules(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }


        public void AddAsField(RebatesMutations rebatesMutations)
        {
            rebatesMutations.Field<NonNullGraphType<OutputTypes.CreateRulesResult>>("rulesCreate")
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<CreateRuleInput>>>>(RulesArgument)
                .ResolveAsync(async context =>
                {
                    // A child Autofac scope is opened per request. Awaiting the handler inside the
                    // lambda keeps the scope alive until the handler finishes, after which it is
                    // disposed asynchronously.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<ICreateRules>();

                    // Each list item has already been turned into a RuleAndRelated by
                    // CreateRuleInput.ParseDictionary.
                    var command = new CreateRulesCommand(context.GetArgument<List<RuleAndRelated>>(RulesArgument));

                    return await handler.HandleAsync(command);
                });
        }
    }
}
