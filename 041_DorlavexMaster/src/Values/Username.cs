using Vogen;

namespace Dorlavex.Master.Values;

/// <summary>
/// A sign-in name as users are matched on: trimmed and in lower case. A name may not be empty.
/// RemoveDomain gives the bare name ("jo@corp" gives "jo").
/// </summary>
[ValueObject(typeof(string))]
[Instance("Dorlavex", "dorlavex")]
public readonly partial struct Username
{
    private static Validation Validate(string value) => string.IsNullOrWhiteSpace(value)
        ? Validation.Invalid("Username cannot be empty.")
        : Validation.Ok;

    private static string NormalizeInput(string input) => input?.Trim().ToLowerInvariant();

    /// <summary>
    /// The name without the domain suffix that starts at the first "@"; the same name when it has none.
    /// </summary>
    public Username RemoveDomain()
    {
        var at = Value.IndexOf('@');
        return at > 0 ? From(Value.Substring(0, at)) : this;
    }
}
