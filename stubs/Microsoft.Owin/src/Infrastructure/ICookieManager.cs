// Stand-in for Microsoft.Owin.Infrastructure.ICookieManager/CookieOptions/CookieManager: how authentication
// middlewares read, write and delete cookies. CookieManager works on the OWIN environment's own headers.
using System;
using System.Globalization;
using System.Linq;

namespace Microsoft.Owin.Infrastructure
{
    public interface ICookieManager
    {
        string GetRequestCookie(IOwinContext context, string key);

        void AppendResponseCookie(IOwinContext context, string key, string value, CookieOptions options);

        void DeleteCookie(IOwinContext context, string key, CookieOptions options);
    }

    public class CookieOptions
    {
        public string Domain { get; set; }

        /// <summary>
        /// Path starts null here, so no path attribute is written; Microsoft.Owin's CookieOptions
        /// defaults it to "/".
        /// </summary>
        public string Path { get; set; }

        public DateTime? Expires { get; set; }

        public bool Secure { get; set; }

        public bool HttpOnly { get; set; }

        public SameSiteMode? SameSite { get; set; }
    }

    public class CookieManager : ICookieManager
    {
        public string GetRequestCookie(IOwinContext context, string key)
        {
            var header = context.Request.Headers["Cookie"];
            if (string.IsNullOrEmpty(header))
            {
                return null;
            }
            return header.Split(';')
                .Select(part => part.Trim())
                .Where(part => part.StartsWith(Uri.EscapeDataString(key) + "=", StringComparison.Ordinal))
                .Select(part => Uri.UnescapeDataString(part.Substring(part.IndexOf('=') + 1)))
                .FirstOrDefault();
        }

        public void AppendResponseCookie(IOwinContext context, string key, string value, CookieOptions options)
        {
            // A null options falls back to defaults here; Microsoft.Owin throws
            // ArgumentNullException instead.
            options = options ?? new CookieOptions();
            var cookie = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty)
                + (options.Domain != null ? "; domain=" + options.Domain : string.Empty)
                + (options.Path != null ? "; path=" + options.Path : string.Empty)
                + (options.Expires.HasValue ? "; expires=" + options.Expires.Value.ToUniversalTime().ToString("ddd, dd-MMM-yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture) : string.Empty)
                + (options.Secure ? "; secure" : string.Empty)
                + (options.HttpOnly ? "; HttpOnly" : string.Empty)
                + (options.SameSite.HasValue ? "; SameSite=" + options.SameSite.Value : string.Empty);
            context.Response.Headers.Append("Set-Cookie", cookie);
        }

        public void DeleteCookie(IOwinContext context, string key, CookieOptions options)
        {
            AppendResponseCookie(context, key, string.Empty, new CookieOptions
            {
                Domain = options?.Domain,
                Path = options?.Path,
                Expires = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                Secure = options?.Secure ?? false,
                HttpOnly = options?.HttpOnly ?? false,
                SameSite = options?.SameSite
            });
        }
    }
}
