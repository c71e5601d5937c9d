/*
 * General export palette as hex strings; the Red and Blue entries are used by the negative-value
 * and zero-value cell styling, each read returning a new instance.
 */
namespace Dorlavex.Exports.Colours
{
    public static class StandardColours
    {
        public static ColourRepresentation Blue => new ColourRepresentation("#d0f0f7");
        public static ColourRepresentation Green => new ColourRepresentation("#28ffd4");
        public static ColourRepresentation Grey => new ColourRepresentation("#eeefef");
        public static ColourRepresentation Red => new ColourRepresentation("#ee3402");
    }
}
