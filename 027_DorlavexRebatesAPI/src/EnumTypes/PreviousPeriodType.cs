using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// The previous period a growth rule compares against.
    /// </summary>
    public sealed class PreviousPeriodType : EnumerationGraphType<PreviousPeriodTypeEnum>
    {
    }
}
