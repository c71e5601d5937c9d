/*
 * Builds the "language" cookie: either one holding the chosen language for 365 days, or a
 * valueless one dated a day ago so browsers drop it.
 */
using System;
using System.Web;

namespace Shared.Web.Cookies
{
    public class LanguageCookie
    {
        const string COOKIE_NAME = "language";

        public static HttpCookie CreateExpiredLanguageCookie()
        {
            return new HttpCookie(COOKIE_NAME) { Expires = DateTime.UtcNow.AddDays(-1) };
        }

        public static HttpCookie CreateLanguageCookie(string language)
        {
            return new HttpCookie(COOKIE_NAME) { Value = language, Expires = DateTime.UtcNow.AddDays(365) };
        }
    }
}
