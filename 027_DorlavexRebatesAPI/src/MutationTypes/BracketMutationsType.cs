/*
 * Exposes a setBracketsOnRule mutation field. It reads the brackets argument, maps each input
 * bracket onto a domain Bracket entity, and passes them with the rule id to an ISetBracketsOnRule
 * handler. The handler's brackets and errors are then wrapped in a SetBracketsOnRuleResult.
 */
using Autofac;
using GraphQL;
using GraphQL.Types;
using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.API.OutputTypes;
using Dorlavex.Rebates.Domain.CommandHandlers;
using System.Linq;

namespace Dorlavex.Rebates.API.MutationTypes
{
    public sealed class BracketMutationsType : ObjectGraphType
    {
        public BracketMutationsType(ILifetimeScope lifetimeScope)
        {
            Field<SetBracketsOnRuleResultType>("setBracketsOnRule")
                .Argument<NonNullGraphType<SetBracketsOnRuleType>>("brackets")
                .ResolveAsync(async context =>
                {
                    // A child scope per request keeps the handler and its dependencies alive only
                    // for this call. It is disposed asynchronously once the lambda returns.
                    await using var scope = lifetimeScope.BeginLifetimeScope();
                    var commandHandler = scope.Resolve<ISetBracketsOnRule>();
                    var inputData = context.GetArgument<SetBracketsOnRuleType>("brackets");
                    // Select is deferred, so the Bracket objects are built only when the command
                    // enumerates the sequence.
                    var commandResult = await commandHandler.HandleAsync(new SetBracketsOnRuleCommand(inputData.RuleId, inputData.Brackets.Select(data => new Domain.Entities.Bracket
                    {
                        AmountFrom = data.AmountFrom,
                        AmountTo = data.AmountTo,
                        Percentage = data.Percentage,
                        FixedAmount = data.FixedAmount,
                        PercentageGrowthFrom = data.PercentageGrowthFrom,
                        PercentageGrowthTo = data.PercentageGrowthTo
                    })));

                    return new SetBracketsOnRuleResult(commandResult.Brackets, commandResult.Errors);
                });
        }
    }
}
