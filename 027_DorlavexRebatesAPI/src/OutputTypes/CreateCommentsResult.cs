/*
 * Maps the command's CreateCommentsResult to a GraphQL object with a non-null list of non-null
 * comments and a non-null list of nullable lists of non-null errors.
 */
using GraphQL.Types;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class CreateCommentsResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.CreateCommentsResult>
    {
        public CreateCommentsResult()
        {
            Field(c => c.Comments, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<Comment>>>));
            Field(c => c.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
