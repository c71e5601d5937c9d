/*
 * Wraps a connector ID as a Vogen value object that requires positive integers and serializes
 * through Newtonsoft JSON.
 */
using Vogen;

namespace Dorlavex.Master.Connectors;

[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
[Instance("None", 0)]
public partial struct ConnectorId
{
    /// <summary>
    /// A non-numeric string makes int.Parse throw before validation runs.
    /// </summary>
    public static implicit operator ConnectorId(string value) => From(int.Parse(value));
    
    /// <summary>
    /// Rejects zero and negatives; the None instance is declared with 0 all the same.
    /// </summary>
    private static Validation Validate(int value) => value switch
    {
        <= 0 => Validation.Invalid("Connector ID must be greater than zero."),
        _ => Validation.Ok
    };
}
