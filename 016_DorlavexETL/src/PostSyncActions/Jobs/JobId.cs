/*
 * Wraps a job identifier string as a Vogen value object with Newtonsoft.Json conversion; creation
 * trims the input, then rejects null, empty or over-50-character values.
 */
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions.Jobs;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public partial struct JobId
{
    private const string TYPE_NAME = "Job ID";
    private const int MAX_LENGTH = 50;

    private static Validation Validate(string value)
    {
        if (value is null) return Validation.Invalid($"{TYPE_NAME} cannot be null.");

        if (value.Length == 0) return Validation.Invalid($"{TYPE_NAME} cannot be empty.");

        if (value.Length > MAX_LENGTH)
            return Validation.Invalid($"{TYPE_NAME} cannot be longer than {MAX_LENGTH} characters.");

        return Validation.Ok;
    }

    /// <summary>
    /// Vogen applies this before Validate, so "   " trims to empty and is rejected.
    /// </summary>
    private static string NormalizeInput(string input) => input.Trim();
}
