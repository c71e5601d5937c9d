/*
 * Parses an Id|Name string into a NextGenMode, returning null for blank input or any split other
 * than two parts, such as a|b|c.
 */
namespace Dorlavex.Models
{
    public record NextGenMode(string Id, string Name)
    {
        public static NextGenMode? FromString(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            var modeParts = value.Split('|');

            if (modeParts.Length != 2)
            {
                return null;
            }

            return new NextGenMode(modeParts[0], modeParts[1]);
        }
    }
}
