using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// The period bracket amounts accumulate over.
    /// </summary>
    public sealed class CumulativePeriodType : EnumerationGraphType<CumulativePeriodTypeEnum>
    {
    }
}
