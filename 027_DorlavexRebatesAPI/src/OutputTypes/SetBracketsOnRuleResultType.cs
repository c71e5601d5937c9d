/*
 * Maps SetBracketsOnRuleResult to a GraphQL object of non-null brackets and errors. Unlike the
 * other result types here, its errors are plain non-null strings rather than nested Error objects.
 */
using GraphQL.Types;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public class SetBracketsOnRuleResultType : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.SetBracketsOnRuleResult>
    {
        public SetBracketsOnRuleResultType()
        {
            Field(m => m.Brackets, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<BracketType>>>));
            Field(m => m.Errors, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<StringGraphType>>>));
        }
    }
}
