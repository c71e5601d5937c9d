using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// How retrospective regrading is applied.
    /// </summary>
    public sealed class RetrospectiveType : EnumerationGraphType<Domain.Entities.RetrospectiveType>
    {
    }
}
