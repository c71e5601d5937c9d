/*
 * Fixed hex colours for financial statement exports; each property read builds a new
 * ColourRepresentation, so callers never share an instance.
 */
namespace Dorlavex.Exports.Colours
{
    public static class FinancialStatementsColours
    {
        public static ColourRepresentation GreyG2 => new ColourRepresentation("#efefef");
        public static ColourRepresentation GreyG3 => new ColourRepresentation("#E4E5E5");
        public static ColourRepresentation GreyG9 => new ColourRepresentation("#949494");

        public static ColourRepresentation Green => new ColourRepresentation("#007D64");
        public static ColourRepresentation Red => new ColourRepresentation("#BE2A02");
    }
}
