using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// The rule type: payable, receivable or child.
    /// </summary>
    public sealed class RuleType : EnumerationGraphType<RebateType>
    {
    }
}
