/*
 * Thin string extensions that pass straight to WebUtility's HTML encoding and decoding.
 */
using System.Net;

namespace Shared.Extensions.EncodingExtensions
{
    public static class HtmlEncodingExtensions
    {
        public static string HtmlEncode(this string text) => WebUtility.HtmlEncode(text);

        public static string HtmlDecode(this string text) => WebUtility.HtmlDecode(text);
    }
}
