using System;
using System.Linq;
using System.Security;
using System.Text;

namespace Shared.Images
{
    /// <summary>
    /// The stand-in profile picture for a user without one: a coloured circle with the user's initials,
    /// as SVG. The colour follows from the name, so a user keeps the same colour.
    /// </summary>
    public static class GenerateUserInitialsImage
    {
        private static readonly string[] Colours =
        {
            "#1abc9c", "#2ecc71", "#3498db", "#9b59b6", "#34495e", "#16a085", "#27ae60", "#2980b9",
            "#8e44ad", "#2c3e50", "#f39c12", "#e67e22", "#e74c3c", "#d35400", "#c0392b", "#7f8c8d",
        };

        /// <summary>
        /// UTF-8 SVG bytes: "Jane Smith" gives "JS", "jane" gives "J", an empty name "?".
        /// </summary>
        public static byte[] AsSvg(string name)
        {
            var initials = Initials(name);
            var colour = Colours[ColourIndex(name ?? string.Empty)];
            var svg =
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100\" height=\"100\" viewBox=\"0 0 100 100\">" +
                $"<circle cx=\"50\" cy=\"50\" r=\"50\" fill=\"{colour}\"/>" +
                "<text x=\"50\" y=\"50\" dy=\".35em\" text-anchor=\"middle\" fill=\"#ffffff\" font-family=\"Arial, Helvetica, sans-serif\" font-size=\"40\">" +
                SecurityElement.Escape(initials) +
                "</text></svg>";
            return Encoding.UTF8.GetBytes(svg);
        }

        internal static string Initials(string name)
        {
            var words = (name ?? string.Empty).Split(new[] { ' ', '\t', '.', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "?";
            var letters = words.Length == 1 ? new[] { words[0] } : new[] { words.First(), words.Last() };
            return string.Concat(letters.Select(w => char.ToUpperInvariant(w[0])));
        }

        private static int ColourIndex(string name)
        {
            // A stable hash (string.GetHashCode differs between runtimes and processes).
            var hash = 0;
            foreach (var c in name)
            {
                hash = unchecked(hash * 31 + c);
            }
            return (hash & int.MaxValue) % Colours.Length;
        }
    }
}
