using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// How a bracket's rebate is worked out.
    /// </summary>
    public sealed class CalculationMethod : EnumerationGraphType<BracketCalculationMethod>
    {
    }
}
