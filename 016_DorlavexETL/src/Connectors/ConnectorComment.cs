/*
 * Wraps a connector comment string as a Vogen value object with a Newtonsoft.Json converter; input
 * is trimmed, then validated, whenever one is created.
 */
using Vogen;
namespace Dorlavex.ETL.Connectors;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct ConnectorComment
{
    const string TYPE_NAME = "Connector Comment";
    const int MAX_LENGTH = 250;

    private static Validation Validate(string value)
    {
        if (value == null)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be null.");
        }

        // The length is measured after trimming, so 260 characters with 15 surrounding spaces
        // passes at 245, and empty text is allowed.
        if (value.Length > MAX_LENGTH)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be longer than {MAX_LENGTH} characters.");
        }

        return Validation.Ok;
    }

    private static string? NormalizeInput(string? input) => input?.Trim();
}
