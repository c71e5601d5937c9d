/*
 * Registers the commentsDelete mutation. A required list of non-null comment ids is wrapped in a
 * DeleteCommentsCommand and handled by IDeleteComments, which is resolved from a per-request
 * lifetime scope.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.Domain.CommandHandlers;


namespace Dorlavex.Rebates.API.Mutations
{
    public class DeleteComments
        : IMutation
    {
        const string ARGUMENT_IDS = "ids";

        readonly ILifetimeScope _lifetimeScope;


        public DeleteComments(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }


        public void AddAsField(RebatesMutations rebatesMutations)
        {
            var commentsField = rebatesMutations.Field<NonNullGraphType<OutputTypes.DeleteCommentsResult>>("commentsDelete");

            commentsField
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<IntGraphType>>>>(ARGUMENT_IDS)
                .ResolveAsync(async context =>
                {
                    // The scope is disposed only after the handler's task completes, so scoped
                    // dependencies live for the whole call.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<IDeleteComments>();

                    // The list may be empty; the schema only requires the list and its items to be
                    // non-null.
                    var ids = context.GetArgument<IList<int>>(ARGUMENT_IDS);

                    return await handler.HandleAsync(new DeleteCommentsCommand(ids));
                });
        }
    }
}
