/*
 * Wraps a log ID integer as a Vogen value object that must be greater than zero.
 */
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions.Logs;

[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
public partial struct PostSyncActionLogId
{
    /// <summary>
    /// Text such as "42" parses to 42; non-numeric text makes int.Parse throw, and "0" fails
    /// Validate.
    /// </summary>
    public static implicit operator PostSyncActionLogId(string value) => From(int.Parse(value));

    private static Validation Validate(int value) => value <= 0
        ? Validation.Invalid("Post-sync Action Log ID must be greater than zero.")
        : Validation.Ok;
}
