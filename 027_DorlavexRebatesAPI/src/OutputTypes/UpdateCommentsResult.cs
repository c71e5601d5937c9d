/*
 * Maps the command's UpdateCommentsResult to a GraphQL object with a non-null list of non-null
 * comments and a non-null list of nullable lists of non-null errors.
 */
using GraphQL.Types;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public class UpdateCommentsResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.UpdateCommentsResult>
    {
        public UpdateCommentsResult()
        {
            Field(u => u.Comments, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<Comment>>>));
            Field(d => d.Errors, false, typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
