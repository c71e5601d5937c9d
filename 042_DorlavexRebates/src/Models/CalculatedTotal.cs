/*
 * Holds one measure name together with its computed decimal total.
 */
namespace Dorlavex.Rebates.Models
{
    internal class CalculatedTotal
    {
        internal string Measure { get; set; }
        internal decimal Value { get; set; }
    }
}
