/*
 * Holds a connector description as a Vogen string value object that serializes through
 * Newtonsoft.Json and is trimmed and then validated when created.
 */
using Vogen;
namespace Dorlavex.ETL.Connectors;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct ConnectorDescription
{
    const string TYPE_NAME = "Connector Description";
    const int MAX_LENGTH = 250;

    private static Validation Validate(string value)
    {
        if (value == null)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be null.");
        }

        if (value.Length > MAX_LENGTH)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be longer than {MAX_LENGTH} characters.");
        }

        return Validation.Ok;
    }

    /// <summary>
    /// Vogen applies this before Validate, and a null input stays null, so Validate is the step
    /// that reports null.
    /// </summary>
    private static string? NormalizeInput(string? input) => input?.Trim();
}
