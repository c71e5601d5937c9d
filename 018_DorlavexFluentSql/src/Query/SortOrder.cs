/*
 * Leaf nodes for the sort direction that render "ASC" or "DESC" and have no children. The static
 * properties build a new instance each time they are read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Query
{
    internal abstract class SortOrder : ISQLElement
    {
        public static SortOrder Ascending => new AscendingSortOrder();
        public static SortOrder Descending => new DescendingSortOrder();

        public abstract string SQL { get; }
        public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }

    internal class AscendingSortOrder : SortOrder
    {
        public override string SQL => "ASC";
    }

    internal class DescendingSortOrder : SortOrder
    {
        public override string SQL => "DESC";
    }
}
