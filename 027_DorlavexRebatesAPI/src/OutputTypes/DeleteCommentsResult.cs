/*
 * Maps the command's DeleteCommentsResult to a GraphQL object with a non-null Boolean Success flag
 * and a non-null list of nullable lists of non-null errors.
 */
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class DeleteCommentsResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.DeleteCommentsResult>
    {
        public DeleteCommentsResult()
        {
            Field(d => d.Success, nullable: false, type: typeof(NonNullGraphType<BooleanGraphType>));
            Field(d => d.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
