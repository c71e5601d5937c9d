/*
 * Returns the view's single property list for its current dimension; Single throws on zero or
 * several matches.
 */
namespace Dorlavex.Query.Extensions
{
    using System.Linq;

    using static Dorlavex.QueryModels.QueryXml;

    public static class ViewXmlExtensions
    {
        public static PropertyList GetPropertyListForCurrentDimension(this ViewXml view)
        {
            return view.PropertyLists.Single(l => l.Dimension == view.Dimension);
        }
    }
}
