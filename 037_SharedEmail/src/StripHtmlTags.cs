/*
 * Turns HTML into rough plain text for an email's text body. ExtractBody cuts the source down to
 * the contents of the body element when both body tags are found in order. ForEmail then drops
 * every tag, writing a newline for br tags and for closing p, div and h tags. Entities are left
 * encoded.
 */
using System.Text.RegularExpressions;

namespace Shared.Email
{
    public static class StripHtmlTags
    {
        public static string ExtractBody(string htmlSource)
        {
            var startPos = htmlSource.IndexOf("<body", System.StringComparison.InvariantCultureIgnoreCase);
            var endPos = htmlSource.IndexOf("</body>", System.StringComparison.InvariantCultureIgnoreCase);
            // Tag search ignores case; when either tag is missing, or "</body>" comes first, the
            // whole source is returned unchanged.
            if (startPos > -1 && endPos > -1 && (endPos > startPos))
            {
                htmlSource = htmlSource.Substring(startPos, endPos - startPos);
                // Cuts after the first '>', which removes the opening body tag along with its
                // attributes.
                htmlSource = htmlSource.Substring(htmlSource.IndexOf(">", System.StringComparison.InvariantCultureIgnoreCase) + 1);
            }
            return htmlSource;
        }

        public static string ForEmail(string source)
        {
            source = ExtractBody(source);
            // Each input character produces at most one output character, so an array of the
            // source length is enough.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            int inTagStartIndex = 0;
            bool inTag = false;

            for (int currentPosition = 0; currentPosition < source.Length; currentPosition++)
            {
                char currentChar = source[currentPosition];
                if (currentChar == '<')
                {
                    inTagStartIndex = currentPosition;
                    inTag = true;
                    continue;
                }

                // A '>' is never copied to the output, even when it appears outside a tag.
                if (currentChar == '>')
                {
                    inTag = false;
                    if (NeedsLineBreak(currentPosition, inTagStartIndex))
                    {
                        array[arrayIndex] = '\n';
                        arrayIndex++;
                    }
                    
                    continue;
                }

                if (!inTag)
                {
                    array[arrayIndex] = currentChar;
                    arrayIndex++;
                }
            }

            return new string(array, 0, arrayIndex);

            // Tests the tag text from its '<' through its '>'. For example, "<p>Hi<br>there</p>"
            // becomes "Hi\nthere\n".
            bool NeedsLineBreak(int currentPosition, int initPosition)
            {
                var tagContent = source.Substring(initPosition, currentPosition - initPosition + 1);
                // "\bp" and "/\s*\bh" also match closing tags that only begin with those letters,
                // such as "</pre>" or "</html>".
                Regex regex = new Regex("/\\s*\\bp|\\bbr|/\\s*\\bdiv|/\\s*\\bh", RegexOptions.IgnoreCase);
                return regex.Match(tagContent).Success;
            }
        }



    }
}
