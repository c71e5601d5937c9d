/*
 * Checks that writing a by-key incremental config onto a sync item sets its process type to ByKey
 * and replaces the earlier high-water-mark column with the configured one.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.MappingExtensions;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class SyncItemMappingTests
    {
        [Fact]
        public void Saving_a_by_key_item_keeps_its_high_water_mark_column()
        {
            var item = new EFItem { HwmColumn = "Old" };

            new IncrementalByKeyConfig(new[] { SqlColumnName.From("OrderID") }, SqlColumnName.From("ModifiedAt")).UpdateEntity(item);

            Assert.Equal(("ByKey", "ModifiedAt"), (item.IncrementalProcessType, item.HwmColumn));
        }
    }
}
