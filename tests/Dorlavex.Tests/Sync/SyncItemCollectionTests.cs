/*
 * Tests SyncItemCollection, which holds sync items by name without case. UpdateByExample finds the
 * stored item named like the example and gives it the example's settings while its id stays. Add
 * throws when the name is already present. The removal tracker records removals and must stay
 * empty after an update and an add.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class SyncItemCollectionTests
    {
        /// <summary>
        /// Id 0 stands for an unsaved item, mapped to SyncItemId.None.
        /// </summary>
        private static SyncItemStandard Item(int id, string name) =>
            new SyncItemStandard(id == 0 ? SyncItemId.None : SyncItemId.From(id), SyncItemName.From(name), new FullLoadConfig(), Maybe<ClientMetadata>.None, Maybe<int>.None);

        [Fact]
        public void Create_or_update_by_name_ignores_case_and_marks_the_stored_item_modified()
        {
            var items = new SyncItemCollection(new[] { Item(3, "Orders") });

            var example = new SyncItemStandard(SyncItemId.None, SyncItemName.From("ORDERS"), new FullLoadConfig(), new ClientMetadata { Type = "CustomAction" }, Maybe<int>.None);
            // The example has no id and an upper-case name. Afterwards the entry under that name
            // has id 3, Modified set and the example's ClientMetadata.
            items.UpdateByExample(example);
            items.Add(Item(0, "Lines"));

            var orders = Assert.IsType<SyncItemStandard>(items[SyncItemName.From("orders")].GetValueOrThrow());
            Assert.True(orders.Modified);
            Assert.Equal(3, orders.Id.Value);
            Assert.Equal("CustomAction", orders.ClientMetadata.GetValueOrThrow().Type);
            // LINES clashes with Lines because names compare without case. Nothing was removed, so
            // the tracker is empty.
            Assert.Throws<InvalidOperationException>(() => items.Add(Item(0, "LINES")));
            Assert.Empty(items.RemovalTracker.GetRemovedItems());
        }
    }
}
