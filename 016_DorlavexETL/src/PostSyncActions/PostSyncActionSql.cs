/*
 * Wraps post-sync action SQL text as a Vogen value object that trims input and rejects only null,
 * so empty text passes.
 */
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public partial struct PostSyncActionSql
{
    private static Validation Validate(string value)
    {
        if (value is null) return Validation.Invalid("Post-sync Action Sql cannot be null.");
        return Validation.Ok;
    }

    private static string NormalizeInput(string input) => input.Trim();
}
