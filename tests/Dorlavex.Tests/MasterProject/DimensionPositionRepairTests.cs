/*
 * Builds a ProjectValidator over fakes that have no sync items or mappings. It checks that Repair
 * numbers the data items of a later dimension even when an earlier dimension has no data items
 * set.
 */
using System.Collections.Generic;
using System.Linq;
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
    /// Repairing a project numbers the data items of a dimension whose items have no positions.
    /// </summary>
    public class DimensionPositionRepairTests
    {
        [Fact]
        public void A_dimension_without_items_does_not_stop_the_next_being_numbered()
        {
            // Both sync item queries answer with empty arrays, so Repair has nothing to match data
            // items against.
            var syncItems = AutoFake.Of<ISyncItemRepository>()
                .On("GetSelectableSyncItems", _ => new SyncItem[0])
                .On("GetSyncItemMappings", _ => new SyncItemMapping[0]);
            var validator = new ProjectValidator(syncItems.As<ISyncItemRepository>(), AutoFake.Of<ICustomPeriodRepository>().As<ICustomPeriodRepository>(),
                AutoFake.Of<ICalendarContext>().As<ICalendarContext>(), AutoFake.Of<ISyncSourceRepository>().As<ISyncSourceRepository>());
            var project = new Project();
            // Region gets no DataItems, which is the case that must not stop the repair.
            project.Dimensions.Add(new Dimension { ID = 1, Title = "Region" });
            project.Dimensions.Add(new Dimension { ID = 2, Title = "Product", DataItems = new List<DataItems> { new DataItems { name = "Items" }, new DataItems { name = "Lines" } } });

            validator.Repair(project, false);

            // The two items of the second dimension are numbered 1 and 2 in list order.
            Assert.Equal(new[] { 1, 2 }, project.Dimensions[1].DataItems.Select(d => d.position));
        }
    }
}
