/*
 * Limits a post-sync action type to the strings Script or Staging, and offers both as predefined
 * Vogen instances.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions;

[Instance("Script", "Script")]
[Instance("Staging", "Staging")]
[ValueObject(typeof(string), conversions: Conversions.Default)]
public partial struct PostSyncActionType
{
    private const string TYPE_NAME = "Post Sync Action Type";
    private const string SCRIPT = "Script";
    private const string STAGING = "Staging";

    /// <summary>
    /// Validate checks values against this list, so a new type needs both a constant here and a
    /// matching Instance attribute.
    /// </summary>
    private static readonly string[] ALLOWED_VALUES = { SCRIPT, STAGING };

    private static Validation Validate(string value)
    {
        if (value is null) return Validation.Invalid($"{TYPE_NAME} cannot be null.");

        // Matching ignores case and nothing normalizes the input, so "script" is accepted and
        // stays lowercase in the stored value.
        if (!ALLOWED_VALUES.Contains(value, StringComparer.InvariantCultureIgnoreCase))
            return Validation.Invalid($"{TYPE_NAME} must be one of the pre-defined values.");

        return Validation.Ok;
    }
}
