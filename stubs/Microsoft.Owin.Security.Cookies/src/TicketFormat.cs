// Stand-in for Microsoft.Owin.Security's AuthenticationTicket and the cookie middleware's ticket format: the
// identity's claims and the sign-in properties, written as bytes and encrypted and signed with System.Web's
// MachineKey (purposes: this library, the authentication type), as URL-safe base64. Mono's MachineKey.Unprotect
// lets through some changed bytes (its signature check misses part of the text), so the bytes carry their own
// SHA-256 inside the protected part, and a ticket whose hash does not match is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web.Security;

namespace Microsoft.Owin.Security
{
    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; }

        public AuthenticationProperties Properties { get; }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    internal static class TicketFormat
    {
        private const string Purpose = "Microsoft.Owin.Security.Cookies.CookieAuthenticationMiddleware";
        private const int Version = 1;

        public static string Protect(AuthenticationTicket ticket, string authenticationType)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    var identity = ticket.Identity;
                    // Katana's TicketSerializer writes format version 3 through a deflate stream,
                    // and Katana's protector adds a "v1" purpose. The bytes here are uncompressed
                    // in their own layout and MachineKey gets no "v1", so cookies written by
                    // Katana do not unprotect here.
                    writer.Write(Version);
                    writer.Write(identity.AuthenticationType ?? string.Empty);
                    writer.Write(identity.NameClaimType);
                    writer.Write(identity.RoleClaimType);
                    writer.Write(identity.Claims.Count());
                    foreach (var claim in identity.Claims)
                    {
                        // The claim's OriginalIssuer and Properties, and the identity's Actor,
                        // Label and BootstrapContext, are not written, which Katana does. On
                        // reading, OriginalIssuer equals Issuer and the rest come back empty.
                        writer.Write(claim.Type);
                        writer.Write(claim.Value);
                        writer.Write(claim.ValueType);
                        writer.Write(claim.Issuer);
                    }
                    var properties = ticket.Properties;
                    writer.Write(properties.IsPersistent);
                    writer.Write(properties.AllowRefresh.HasValue ? (properties.AllowRefresh.Value ? 1 : 0) : -1);
                    writer.Write(properties.IssuedUtc?.UtcTicks ?? 0L);
                    writer.Write(properties.ExpiresUtc?.UtcTicks ?? 0L);
                    writer.Write(properties.RedirectUri ?? string.Empty);
                    writer.Write(properties.Dictionary.Count);
                    foreach (var pair in properties.Dictionary)
                    {
                        writer.Write(pair.Key);
                        writer.Write(pair.Value ?? string.Empty);
                    }
                }
                var payload = stream.ToArray();
                using (var sha = SHA256.Create())
                {
                    payload = payload.Concat(sha.ComputeHash(payload)).ToArray();
                }
                var protectedBytes = MachineKey.Protect(payload, Purpose, authenticationType);
                return Convert.ToBase64String(protectedBytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        // Null when the text is not a ticket of this authentication type that this machine's key protected.
        public static AuthenticationTicket Unprotect(string text, string authenticationType)
        {
            try
            {
                var base64 = text.Replace('-', '+').Replace('_', '/');
                var bytes = MachineKey.Unprotect(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')), Purpose, authenticationType);
                if (bytes == null || bytes.Length < 32)
                {
                    return null;
                }
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(bytes, 0, bytes.Length - 32);
                    if (!hash.SequenceEqual(bytes.Skip(bytes.Length - 32)))
                    {
                        return null;
                    }
                }
                using (var reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    if (reader.ReadInt32() != Version)
                    {
                        return null;
                    }
                    var type = reader.ReadString();
                    var nameClaimType = reader.ReadString();
                    var roleClaimType = reader.ReadString();
                    var claims = new List<Claim>();
                    for (var count = reader.ReadInt32(); count > 0; count--)
                    {
                        var claimType = reader.ReadString();
                        var value = reader.ReadString();
                        var valueType = reader.ReadString();
                        var issuer = reader.ReadString();
                        claims.Add(new Claim(claimType, value, valueType, issuer));
                    }
                    var properties = new AuthenticationProperties { IsPersistent = reader.ReadBoolean() };
                    var allowRefresh = reader.ReadInt32();
                    properties.AllowRefresh = allowRefresh < 0 ? (bool?)null : allowRefresh == 1;
                    var issued = reader.ReadInt64();
                    var expires = reader.ReadInt64();
                    properties.IssuedUtc = issued == 0 ? (DateTimeOffset?)null : new DateTimeOffset(issued, TimeSpan.Zero);
                    properties.ExpiresUtc = expires == 0 ? (DateTimeOffset?)null : new DateTimeOffset(expires, TimeSpan.Zero);
                    var redirectUri = reader.ReadString();
                    properties.RedirectUri = redirectUri.Length == 0 ? null : redirectUri;
                    for (var count = reader.ReadInt32(); count > 0; count--)
                    {
                        properties.Dictionary[reader.ReadString()] = reader.ReadString();
                    }
                    return new AuthenticationTicket(new ClaimsIdentity(claims, type, nameClaimType, roleClaimType), properties);
                }
            }
            // Mono's Unprotect throws NullReferenceException on some changed bytes.
            catch (Exception exception) when (exception is FormatException || exception is CryptographicException || exception is IOException || exception is NullReferenceException)
            {
                return null;
            }
        }
    }
}
