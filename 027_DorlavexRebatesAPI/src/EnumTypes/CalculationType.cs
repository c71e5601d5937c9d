using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// Absolute or growth brackets.
    /// </summary>
    public sealed class CalculationType : EnumerationGraphType<Rebates.CalculationType>
    {
    }
}
