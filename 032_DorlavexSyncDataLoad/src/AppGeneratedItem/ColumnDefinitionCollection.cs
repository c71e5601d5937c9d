/*
 * Holds an item's expected columns as a fixed, ordered read-only list; the count, the indexer and
 * enumeration all read the one private list built in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    /// <summary>
    /// The expected columns of an app-generated item, in order.
    /// </summary>
    public class ColumnDefinitionCollection : IReadOnlyList<ColumnDefinition>
    {
        private readonly IReadOnlyList<ColumnDefinition> _columnDefinitions;

        public ColumnDefinitionCollection(IEnumerable<ColumnDefinition> columnDefinitions)
        {
            // ToList copies the input once, so a lazy sequence is enumerated only here and later
            // changes to the source do not show.
            _columnDefinitions = columnDefinitions.ToList();
        }

        public int Count => _columnDefinitions.Count;

        public ColumnDefinition this[int index] => _columnDefinitions[index];

        public IEnumerator<ColumnDefinition> GetEnumerator() => _columnDefinitions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
