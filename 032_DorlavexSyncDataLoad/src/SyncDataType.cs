/*
 * A Vogen string value object for column contract type codes; Vogen normalises input first, then
 * Validate rejects null, empty or types the shared column-type check refuses.
 */
using Vogen;

namespace Dorlavex.Sync.DataLoad
{
    [ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
    public partial struct SyncDataType
    {
        private static Validation Validate(string value)
        {
            if (value == null)
                return Validation.Invalid("Column Type cannot be null.");

            if (value.Length == 0)
                return Validation.Invalid("Column Type cannot be empty.");

            if (!CrossRuntime.ColumnContract.ValidationHelpers.ValidateColumnType(value))
                return Validation.Invalid($"Column Type [{value}] is not supported.");

            return Validation.Ok;
        }

        private static string NormalizeInput(string input)
        {
            // Point values above 6 collapse to "F" ("N8" becomes "F"), while "N6" or "NB" are only
            // trimmed; the test runs before trimming, so " N8" is just trimmed to "N8".
            if (input?.Length > 1 && input.Substring(0, 1) == "N" && int.TryParse(input.Substring(1), out var normalPointValue))
            {
                if (normalPointValue > 6)
                    return "F";
            }

            return input?.Trim();
        }
    }
}
