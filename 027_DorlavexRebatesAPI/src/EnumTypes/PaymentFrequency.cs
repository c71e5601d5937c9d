using GraphQL.Types;

namespace Dorlavex.Rebates.API.EnumTypes
{
    /// <summary>
    /// How often a rule pays out.
    /// </summary>
    public sealed class PaymentFrequency : EnumerationGraphType<PaymentFrequencyEnum>
    {
    }
}
