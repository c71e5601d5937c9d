/*
 * Maps the command's PatchRulesResult to a GraphQL object with a non-null list of non-null rules
 * and a non-null list of nullable lists of non-null errors.
 */
using GraphQL.Types;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;

namespace Dorlavex.Rebates.API.OutputTypes
{
    public sealed class PatchRulesResult : GraphQL.Types.ObjectGraphType<Domain.CommandHandlers.PatchRulesResult>
    {
        public PatchRulesResult()
        {
            Field(r => r.Rules, false, typeof(NonNullGraphType<ListGraphType<NonNullGraphType<Rule>>>));
            Field(r => r.Errors, nullable: false, type: typeof(NonNullGraphType<ListGraphType<ListGraphType<NonNullGraphType<Error>>>>));
        }
    }
}
