/*
 * Wraps a connector name as a Vogen string value object with a Newtonsoft.Json converter; creation
 * trims the input, then requires between 1 and 50 characters.
 */
using Vogen;
namespace Dorlavex.ETL.Connectors;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct ConnectorName
{
    const string TYPE_NAME = "Connector Name";
    const int MAX_LENGTH = 50;

    private static Validation Validate(string value)
    {
        if (value == null)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be null.");
        }

        // This runs on the trimmed value, so input made only of whitespace, such as three spaces,
        // becomes empty and is rejected here.
        if (value.Length == 0)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be empty.");
        }

        if (value.Length > MAX_LENGTH)
        {
            return Validation.Invalid($"{TYPE_NAME} cannot be longer than {MAX_LENGTH} characters.");
        }

        return Validation.Ok;
    }

    private static string? NormalizeInput(string? input) => input?.Trim();
}
