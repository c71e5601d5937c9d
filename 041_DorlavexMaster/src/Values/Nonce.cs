using System;
using System.Security.Cryptography;
using Vogen;

namespace Dorlavex.Master.Values;

/// <summary>
/// A content-security-policy nonce: a fresh random value for each response, which the page's own
/// script tags carry and the Content-Security-Policy header names.
/// </summary>
[ValueObject(typeof(string))]
public readonly partial struct Nonce
{
    /// <summary>A new nonce: 16 random bytes from the cryptographic generator, in Base64.</summary>
    public static Nonce Create()
    {
        var bytes = new byte[16];
        using (var generator = RandomNumberGenerator.Create())
        {
            generator.GetBytes(bytes);
        }
        return From(Convert.ToBase64String(bytes));
    }

    private static Validation Validate(string value) => string.IsNullOrWhiteSpace(value)
        ? Validation.Invalid("A nonce cannot be empty.")
        : Validation.Ok;
}
