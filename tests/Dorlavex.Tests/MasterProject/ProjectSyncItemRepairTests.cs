/*
 * Checks that Repair brings a data item in line with the selectable sync item that has the same
 * item and source ids. It also checks that Repair reports a change only on the run that made it.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Helpers.DatabaseBuild.SyncModels;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.SyncSources;
using Xunit;

namespace Dorlavex.Tests.MasterProject
{
    /// <summary>
    /// A project's data items take the names of the sync items they match, so a repaired project
    /// needs no repair the next time.
    /// </summary>
    public class ProjectSyncItemRepairTests
    {
        [Fact]
        public void An_item_of_a_renamed_source_is_repaired_once()
        {
            // The only selectable sync item has id 7 on source 1, now with the source name Shop
            // and the object name Shop_Orders.
            var syncItems = AutoFake.Of<ISyncItemRepository>()
                .On("GetSelectableSyncItems", _ => new[] { new SyncItem { ItemID = 7, SourceID = 1, SourceName = "Shop", ItemName = "Orders", ObjectName = "Shop_Orders" } })
                .On("GetSyncItemMappings", _ => new SyncItemMapping[0]);
            // GetItemById answers with a failed result.
            var sources = AutoFake.Of<ISyncSourceRepository>()
                .On("GetItemById", _ => Result.Failure<Dorlavex.ETL.SyncSources.SyncItem>("none"));
            var validator = new ProjectValidator(syncItems.As<ISyncItemRepository>(), AutoFake.Of<ICustomPeriodRepository>().As<ICustomPeriodRepository>(),
                AutoFake.Of<ICalendarContext>().As<ICalendarContext>(), sources.As<ISyncSourceRepository>());
            // The data item still carries the old source name Sales, so it differs from the sync
            // item and needs repair.
            var item = new DataItems { id = 7, sourceID = 1, sourceName = "Sales", name = "Orders" };
            var project = new Project();
            project.Streams.Add(new Stream { DataItems = new List<DataItems> { item } });

            Assert.True(validator.Repair(project, false));
            Assert.Equal("Shop_Orders", item.tableName);
            // The first Repair returned true and set the table name; this second run returns
            // false, so a repaired item is not changed again.
            Assert.False(validator.Repair(project, false));
        }
    }
}
