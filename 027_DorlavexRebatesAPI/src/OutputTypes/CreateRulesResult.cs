/*
 * Maps the command's CreateRulesResult to a GraphQL object. Rules is a non-null list of non-null
 * rules, and Errors is a non-null list of nullable error lists.
 */
using GraphQL.Types;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class CreateRulesResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.CreateRulesResult>
    {
        public CreateRulesResult()
        {
            Field(r => r.Rules, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<Rule>>>));
            Field(r => r.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
