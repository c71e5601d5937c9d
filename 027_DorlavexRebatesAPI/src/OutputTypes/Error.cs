/*
 * Maps the domain Error entity to a GraphQL object.
 */
using GraphQL.Types;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class Error : GraphQL.Types.ObjectGraphType<Domain.Entities.Error>
    {
        public Error()
        {
            // Code is rendered through ToString, so clients receive its text form whatever its
            // underlying type.
            Field<string>("code", e => e.Code.ToString());
            Field(e => e.Id, nullable: false, type: typeof(IntGraphType));
            Field(e => e.Details, type: typeof(NonNullGraphType<ListGraphType<StringGraphType>>));
            Field(e => e.Paths, type: typeof(NonNullGraphType<ListGraphType<StringGraphType>>));
        }
    }
}
