/*
 * Declares the GraphQL input object for one bracket: an optional decimal amount range, a
 * percentage, a fixed amount and a percentage-growth range.
 */
using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    public sealed class BracketInput : InputObjectGraphType
    {
        public BracketInput()
        {
            Field<DecimalGraphType>("AmountFrom");
            Field<DecimalGraphType>("AmountTo");
            Field<DecimalGraphType>("Percentage");
            Field<DecimalGraphType>("FixedAmount");
            Field<DecimalGraphType>("PercentageGrowthFrom");
            Field<DecimalGraphType>("PercentageGrowthTo");
        }
    }
}
