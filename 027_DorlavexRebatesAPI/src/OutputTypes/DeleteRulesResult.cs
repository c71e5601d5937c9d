/*
 * Maps the command's DeleteRulesResult to GraphQL. It exposes a non-null Success Boolean, and
 * Errors as a non-null list whose inner error lists may be null.
 */
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class DeleteRulesResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.DeleteRulesResult>
    {
        public DeleteRulesResult()
        {
            Field(r => r.Success, nullable: false, type: typeof(NonNullGraphType<BooleanGraphType>));
            Field(r => r.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
