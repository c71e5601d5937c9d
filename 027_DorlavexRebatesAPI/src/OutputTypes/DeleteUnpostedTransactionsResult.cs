/*
 * Maps DeleteUnpostedTransactionsResult from the command handlers to GraphQL as a non-null Success
 * Boolean plus Errors. Errors is a non-null outer list of nullable inner lists of non-null errors.
 */
using GraphQL.Types;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class DeleteUnpostedTransactionsResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.DeleteUnpostedTransactionsResult>
    {
        public DeleteUnpostedTransactionsResult()
        {
            Field(d => d.Success, nullable: false, type: typeof(NonNullGraphType<BooleanGraphType>));
            Field(d => d.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
