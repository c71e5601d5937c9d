/*
 * Wraps a positive integer database ID as a Vogen value object serialized through Newtonsoft.Json,
 * with a predefined None instance holding zero.
 */
using Vogen;

namespace Dorlavex.Master.Databases;

[Instance("None", 0, "")]
[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct DatabaseId {
    /// <summary>
    /// int.Parse throws on non-numeric text, and From validates the result, so parsing "0" throws
    /// instead of giving None.
    /// </summary>
    public static implicit operator DatabaseId(string value) => From(int.Parse(value));

    private static Validation Validate(int value) {
        if (value <= 0)
            return Validation.Invalid("Database ID must be greater than zero.");

        return Validation.Ok;
    }
}
