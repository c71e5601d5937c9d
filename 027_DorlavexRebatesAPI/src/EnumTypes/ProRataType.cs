using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// Whether and how a rule is pro rata.
    /// </summary>
    public sealed class ProRataType : EnumerationGraphType<ProRataTypeEnum>
    {
    }
}
