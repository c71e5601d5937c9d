/*
 * Joins two URL parts with exactly one slash, so host/ and /SAML give host/SAML.
 */
namespace Shared.Web.Utilities
{
    public static class UrlUtilities
    {
        public static string UrlCombine(string url1, string url2)
        {
            // If either part is empty, the other is returned unchanged, with no slash trimming.
            if (url1.Length == 0)
            {
                return url2;
            }

            if (url2.Length == 0)
            {
                return url1;
            }

            url1 = url1.TrimEnd('/', '\\');
            url2 = url2.TrimStart('/', '\\');

            return string.Format("{0}/{1}", url1, url2);
        }
    }
}
