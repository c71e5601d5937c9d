using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// Whether a rule is active.
    /// </summary>
    public sealed class RuleStatus : EnumerationGraphType<RuleStatusEnum>
    {
    }
}
