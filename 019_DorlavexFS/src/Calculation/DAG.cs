using Dorlavex.FS.Calculation.Exceptions;
using Shared.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorlavex.FS.Extensions;

namespace Dorlavex.FS.Calculation
{
    /// <summary>
    /// Orders items so that each one comes after the items it depends on, collecting unknown and
    /// cyclic references instead of stopping at the first.
    /// </summary>
    internal class DAG<TItem> where TItem : class, IVertex
    {

        /// <summary>
        /// Duplicate identifiers are found here, so a DAG instance always has unique identifiers.
        /// The list is wrapped, not copied, so later changes to sourceItems show through.
        /// </summary>
        public DAG(IList<TItem> sourceItems, IEqualityComparer<TItem> comparer = null)
        {
            SourceItems = new ReadOnlyCollection<TItem>(sourceItems);
            Comparer = comparer ?? new DefaultVertexComparer();
          
            try
            {
                // Building the map throws ArgumentException on a repeated key; it is turned into
                // DuplicatedVerticesException listing every repeated identifier.
                IdentifierToItemMap = SourceItems.ToIdentifierToItemMap();
            }
            catch (System.ArgumentException)
            {
                // We currently only handle the Duplicated vertices issue here (as it's the only one that happens at this stage)
                var duplicatedIdentifiers = SourceItems.GroupBy(item => item.Identifier).Where(grouping => grouping.Count() > 1).Select(grouping => grouping.Key);
                throw new DuplicatedVerticesException("Duplicated vertices detected", new HashSet<string>(duplicatedIdentifiers));
            }
        }

        #region Public Methods
        /// <summary>
        /// The topologically sorted items of a DAG
        /// </summary>
        /// <exception cref="UnknownDependenciesException">Thrown if any unknown dependencies are found</exception>
        /// <exception cref="CyclicDependencyException">Thrown if any cyclic dependencies are found</exception>
        public IList<TItem> TopologicallySortedItems
        {
            // Every read resets the state and sorts again, so repeated reads cost a full traversal
            // each time. Unknown dependencies are reported before cycles when both exist.
            get
            {
                UnknownDependencyIdentifiers = new HashSet<string>();
                CyclicDependencyIdentifiers = new HashSet<string>();
                SortedItems = new List<TItem>();
                VisitedMap = new Dictionary<TItem, bool>(Comparer);

                foreach (TItem item in SourceItems)
                {
                    Visit(item);
                }

                if (UnknownDependencyIdentifiers.Any())
                {
                    throw new UnknownDependenciesException("Unknown dependencies detected", UnknownDependencyIdentifiers);
                }

                if (CyclicDependencyIdentifiers.Any())
                {
                    throw new CyclicDependencyException("Cyclic dependency issues detected", CyclicDependencyIdentifiers);
                }

                return SortedItems;
            }
        }

        /// <summary>
        /// Runs the sort only for its exceptions.
        /// </summary>
        public void Validate()
        {
            _ = TopologicallySortedItems;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Custom comparer used when tracking visited items
        /// </summary>
        private IEqualityComparer<TItem> Comparer { get; }
        /// <summary>
        /// The set of identifiers for all items where cyclic dependencies were detected
        /// </summary>
        private ISet<string> CyclicDependencyIdentifiers { get; set; }
        /// <summary>
        /// A collection of all source items indexed by their identifier
        /// </summary>
        private IDictionary<string, TItem> IdentifierToItemMap { get; }
        /// <summary>
        /// The list of topologically sorted items
        /// </summary>
        private IList<TItem> SortedItems { get; set; }
        /// <summary>
        /// The original source items in which to topologically sort
        /// </summary>
        private IReadOnlyCollection<TItem> SourceItems { get; }
        /// <summary>
        /// The set of identifiers for unknown dependency identifiers
        /// </summary>
        private ISet<string> UnknownDependencyIdentifiers { get; set; }
        /// <summary>
        /// A map of which items have been visited and if they are currently visited (i.e. might be involved in a cyclic dependency)
        /// </summary>
        private IDictionary<TItem, bool> VisitedMap { get; set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Maps from dependency identifies to model items
        /// </summary>
        /// <remarks>
        /// It will add missing dependency identifiers to the collection of UnknownDependencyIdentifiers and not add the item
        /// </remarks>
        private IEnumerable<TItem> MapDependencyIdentifiersToItems(IEnumerable<string> dependencyIdentifiers)
        {
            // Dependencies are resolved case-sensitively through the map, while reserved keywords
            // are matched ignoring case.
            var items = new List<TItem>();

            foreach (string identifier in dependencyIdentifiers)
            {
                // Try to dereference the dependency from the item identifier set
                IdentifierToItemMap.TryGetValue(identifier, out TItem item);

                if (item != null)
                {
                    items.Add(item);
                    continue;
                }

                // Check if identifier is actually a reserved keyword (which will always resolve regardless of dependency)
                if (Dorlavex.FS.Models.StatementDetail.AvailableKeywords.Contains(identifier, System.StringComparer.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                UnknownDependencyIdentifiers.Add(identifier);
            }

            return items;
        }

        /// <summary>
        /// A recursive step that visits a particular item, its dependencies and their dependencies
        /// </summary>
        /// <param name="item">The item to visit</param>
        private void Visit(TItem item)
        {
            // If VisitedMap contains an entry and it's set to true, this item is a part of a cyclic dependency
            if (VisitedMap.TryGetValue(item, out bool visiting))
            {
                // True means the item is still on the current path, so reaching it again closes a
                // cycle. An item marked false is already sorted and is skipped.
                if (visiting)
                {
                    // Details of cyclically dependent item
                    CyclicDependencyIdentifiers.Add(item.Identifier);
                    return;
                }
            }
            else
            {
                // Mark this item as visited
                VisitedMap[item] = true;

                // Recursion depth grows with the length of the dependency chain.
                foreach (TItem child in MapDependencyIdentifiersToItems(item.DependencyIdentifiers))
                {
                    Visit(child);
                }

                // Mark this item as no-longer visited
                VisitedMap[item] = false;

                // Add to the end of the list of sorted items, after all of its dependencies
                SortedItems.Add(item);
            }
        }
        #endregion
    }
}
