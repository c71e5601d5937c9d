/*
 * Adds a tab at the start and after each CRLF; IndentIfMultiLine does so only when a line feed
 * appears after position zero.
 */
namespace Dorlavex.FluentSql
{
    public static class StringExtensions
    {
        public static string Indent(this string value) => "\t" + value.Replace("\r\n", "\r\n\t");

        public static string IndentIfMultiLine(this string value) => value.IndexOf('\n') <= 0
            ? value
            : value.Indent();
    }
}
