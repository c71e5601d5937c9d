/*
 * Registers the rulesDelete mutation. A required list of non-null rule ids is passed to
 * IDeleteRules as a DeleteRulesCommand, with the handler resolved from a per-request lifetime
 * scope.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.Domain.CommandHandlers;


namespace Dorlavex.Rebates.API.Mutations
{
    public class DeleteRules
        : IMutation
    {
        const string ARGUMENT_IDS = "ids";

        readonly ILifetimeScope _lifetimeScope;


        public DeleteRules(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }
        
        public void AddAsField(RebatesMutations rebatesMutations)
        {
            var rulesField = rebatesMutations.Field<NonNullGraphType<OutputTypes.DeleteRulesResult>>("rulesDelete");

            rulesField
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<IntGraphType>>>>(ARGUMENT_IDS)
                .ResolveAsync(async context =>
                {
                    // The scope is disposed only after the handler's task completes, so scoped
                    // dependencies live for the whole call.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<IDeleteRules>();

                    // The list may be empty; the schema only requires the list and its items to be
                    // non-null.
                    var ids = context.GetArgument<IEnumerable<int>>(ARGUMENT_IDS);

                    return await handler.HandleAsync(new DeleteRulesCommand(ids));
                });
        }
    }
}
