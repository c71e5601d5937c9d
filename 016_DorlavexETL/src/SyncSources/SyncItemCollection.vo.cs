/*
 * Adapts the generic named-item collection to sync items by supplying each item's id and name, a
 * case-insensitive name comparer, a test for unsaved items and an in-place update from an example
 * item.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.ETL.SyncSources
{
    public class SyncItemCollection : UnorderedNamedModelCollection<SyncItem, SyncItemName, SyncItemId>
    {
        public SyncItemCollection(IEnumerable<SyncItem> existingItems) : base(existingItems)
        {
            NameComparer = new SyncItemNameComparer();
        }

        protected override IEqualityComparer<SyncItemName> NameComparer { get; }

        protected override SyncItemId GetId(SyncItem item) => item.Id;

        protected override SyncItemName GetName(SyncItem item) => item.Name;

        protected override void UpdateValues(SyncItemName referenceInCollection, SyncItem example)
        {
            // GetValueOrThrow throws if no stored item matches the name under the case-insensitive
            // comparer.
            GetByName(referenceInCollection).GetValueOrThrow()
                .UpdateByExample(example);
        }

        /// <summary>
        /// Only the None instance holds 0, since From rejects values below 1; a default SyncItemId
        /// is uninitialized and does not equal None.
        /// </summary>
        protected override bool ItemIsNew(SyncItem item) => item.Id == SyncItemId.None;
    }
}
