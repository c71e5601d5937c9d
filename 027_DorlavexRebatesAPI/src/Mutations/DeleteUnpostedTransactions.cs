/*
 * Registers the deleteUnpostedTransactions mutation. It takes a required list of rule ids and
 * hands them to IDeleteUnpostedTransactions as a DeletedUnpostedTransactionsCommand, with the
 * handler resolved from a per-request lifetime scope.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.Domain.CommandHandlers;


namespace Dorlavex.Rebates.API.Mutations
{
    public class DeleteUnpostedTransactions
        : IMutation
    {
        /// <summary>
        /// The argument is named ruleIds, so the integers are rule ids and not transaction ids.
        /// </summary>
        const string ARGUMENT_IDS = "ruleIds";

        readonly ILifetimeScope _lifetimeScope;


        public DeleteUnpostedTransactions(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }


        public void AddAsField(RebatesMutations rebatesMutations)
        {
            var rulesField = rebatesMutations.Field<NonNullGraphType<OutputTypes.DeleteUnpostedTransactionsResult>>("deleteUnpostedTransactions");

            rulesField
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<IntGraphType>>>>(ARGUMENT_IDS)
                .ResolveAsync(async context =>
                {
                    // The scope is disposed only after the handler's task completes, so scoped
                    // dependencies live for the whole call.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<IDeleteUnpostedTransactions>();

                    var ids = context.GetArgument<IList<int>>(ARGUMENT_IDS);

                    return await handler.HandleAsync(new DeletedUnpostedTransactionsCommand(ids));
                });
        }
    }
}
