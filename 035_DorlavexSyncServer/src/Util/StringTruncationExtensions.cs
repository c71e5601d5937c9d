/*
 * Cuts strings over the limit to exactly maxLength characters ending in "...", for example
 * ("abcdefgh", 6) gives "abc...", and passes null through.
 */
namespace Dorlavex.Sync.Server.Util;

public static class StringTruncationExtensions
{
    public static string FriendlyTruncateIfOverLimit(this string str, int maxLength)
    {
        if (str is null)
            return null;

        if (str.Length <= maxLength)
            return str;

        return str.Substring(0, maxLength - 3) + "...";
    }
}
