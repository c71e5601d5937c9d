namespace Dorlavex.Controllers.Handlers
{
    public class GetIdUtilities
    {
        /// <summary>
        /// Only trailing zero-width spaces are removed; leading ones still make parsing fail.
        /// </summary>
        public static bool CanParseIDAsInteger(string id)
        {
            return int.TryParse(id.TrimEnd('\u200B'), out _); // There could be invisible characters \u200B passed along. 
        }

        /// <summary>
        /// Returns 0 for text that is not an integer, so call CanParseIDAsInteger first where 0 is
        /// a valid ID.
        /// </summary>
        public static int ParseIntegerFromString(string id)
        {
            int.TryParse(id.TrimEnd('\u200B'), out var value); // There could be invisible characters \u200B passed along. 
            return value;
        }
    }
}
