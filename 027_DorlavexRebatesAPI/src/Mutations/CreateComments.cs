/*
 * Adds a commentsCreate field to RebatesMutations. The comments argument is declared as a non-null
 * list of non-null CommentInput values but is read as domain Comment entities. Those entities go
 * to an ICreateComments handler resolved in a per-request child scope, and its result is returned
 * unchanged.
 */
using Autofac;
using GraphQL;
using GraphQL.Builders;
using GraphQL.Types;
using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.API.OutputTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;
using System.Collections.Generic;

namespace Dorlavex.Rebates.API.Mutations
{
    public class CreateComments : IMutation
    {
        /// <summary>
        /// Shared by the argument declaration and the GetArgument call, so the two names always
        /// match.
        /// </summary>
        private const string ARGUMENT_COMMENTS = "comments";

        private readonly ILifetimeScope _lifetimeScope;

        public CreateComments(ILifetimeScope lifetimeScope) => _lifetimeScope = lifetimeScope;

        public void AddAsField(RebatesMutations rebatesMutations)
        {
            rebatesMutations.Field<NonNullGraphType<OutputTypes.CreateCommentsResult>>("commentsCreate")
                .Argument<NonNullGraphType<ListGraphType<NonNullGraphType<CommentInput>>>>(ARGUMENT_COMMENTS)
                .ResolveAsync(async context =>
                {
                    await using var scope = _lifetimeScope.BeginLifetimeScope();
                    var handler = scope.Resolve<ICreateComments>();
                    var comments = context.GetArgument<IList<Domain.Entities.Comment>>(ARGUMENT_COMMENTS);
                    return await handler.HandleAsync(new CreateCommentsCommand(comments));
                });
        }
    }
}
