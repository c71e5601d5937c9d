using System.Collections.Generic;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Xunit;

namespace Dorlavex.Tests.MasterContexts
{
    /// <summary>
    /// The custom-action list query (CustomActionContext.BuildOptimisedQuery) leaves the large columns
    /// out but must still give EF a column for every member of EFCustomAction.
    /// </summary>
    public class SelectStarMinusTests
    {
        [Fact]
        public void Excluded_columns_come_back_empty_aliases_rename_and_navigations_stay_out()
        {
            var sql = new List<string> { "Code", "Users", "Solution" }.SelectStarMinus<EFCustomAction>(
                new Dictionary<string, string> { { "Schedule", "ScheduleJSON" } }, "dbo", "Export");

            Assert.StartsWith("SELECT [ID], [Name], ", sql);
            Assert.Contains("NULL AS [Code]", sql);
            Assert.Contains("[Schedule] AS [ScheduleJSON]", sql);
            Assert.DoesNotContain("[Users]", sql);
            Assert.DoesNotContain("[Solution]", sql);
            Assert.DoesNotContain("JobType", sql);
            Assert.EndsWith(" FROM [dbo].[Export]", sql);
        }
    }
}
