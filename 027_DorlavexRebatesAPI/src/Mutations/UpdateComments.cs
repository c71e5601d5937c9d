/*
 * Registers the commentsUpdate mutation. A required list of UpdateCommentInput items is read as
 * Comment entities and passed to IUpdateComments as an UpdateCommentsCommand, with the handler
 * resolved from a per-request lifetime scope.
 */
using System.Collections.Generic;

using Autofac;
using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Entities;


namespace Dorlavex.Rebates.API.Mutations
{
    public class UpdateComments
        : IMutation
    {
        const string ARGUMENT_UPDATES = "updates";

        readonly ILifetimeScope _lifetimeScope;


        public UpdateComments(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }


        public void AddAsField(RebatesMutations rebatesMutations)
        {
            var commentsField = rebatesMutations.Field<NonNullGraphType<OutputTypes.UpdateCommentsResult>>("commentsUpdate");

            commentsField
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<UpdateCommentInput>>>>(ARGUMENT_UPDATES)
                .ResolveAsync(async context =>
                {
                    // The scope is disposed only after the handler's task completes, so scoped
                    // dependencies live for the whole call.
                    await using var scope = _lifetimeScope.BeginLifetimeScope();

                    var handler = scope.Resolve<IUpdateComments>();

                    // Each item of the updates argument is read as a Comment entity; the schema
                    // rejects a null list or null items.
                    var updates = context.GetArgument<IList<Comment>>(ARGUMENT_UPDATES);

                    return await handler.HandleAsync(new UpdateCommentsCommand(updates));
                });
        }
    }
}
