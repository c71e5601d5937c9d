using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.ETL.SyncSources
{
    /// <summary>
    /// An item of a sync source: a standard item, a view or a split view. Id is SyncItemId.None
    /// until the item is stored.
    /// </summary>
    public abstract class SyncItem
    {
        protected SyncItem(SyncItemId id, SyncItemName name, SyncItemType type)
        {
            Id = id;
            Name = name;
            Type = type;
        }

        public SyncItemId Id { get; }

        public SyncItemName Name { get; private set; }

        public SyncItemType Type { get; }

        /// <summary>Where the item came from (a view, the sync client, an API...), when that is known.</summary>
        public Maybe<SyncItemOrigin> Origin { get; protected set; } = Maybe<SyncItemOrigin>.None;

        /// <summary>
        /// True once UpdateByExample has changed the item, so that saving writes it back.
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>
        /// Takes the example's name and settings; the Id stays. The example must be of the same
        /// kind of item.
        /// </summary>
        public void UpdateByExample(SyncItem example)
        {
            if (example == null)
            {
                throw new ArgumentNullException(nameof(example));
            }

            if (example.GetType() != GetType())
            {
                throw new InvalidOperationException($"Item '{Name}' is a {GetType().Name} and cannot be updated from a {example.GetType().Name}.");
            }

            Name = example.Name;
            CopySettingsFrom(example);
            Modified = true;
        }

        /// <summary>
        /// Copies the settings of an item of the same type.
        /// </summary>
        protected abstract void CopySettingsFrom(SyncItem example);
    }
}
