/*
 * Gives SyncItemRepository a connection whose result table is built from the SQL it actually
 * sends, so the columns are exactly those the listing selects. The mapping is then checked against
 * two rows. The cached connection answers that no object is selectable. The single IsSelectable
 * call shows that only the view is checked, while the table comes out selectable without any
 * check.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Tests.Database;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.Master.DatabaseBuild
{
    /// <summary>
    /// The build validation's listing of sync items (Sql.FindExistySyncItems) read by the repository: the listing's
    /// own select list, as the server would return it, mapped onto the items.
    /// </summary>
    public class SyncItemRepositoryTests
    {
        /// <summary>
        /// A result table with the columns the listing selects (its alias, else its column), holding one row per item.
        /// </summary>
        private static DataTable ResultOf(string sql, params Dictionary<string, object>[] rows)
        {
            // Multiline lets the select start any line, Singleline lets the lazy group span lines,
            // and the group ends at the first " from ".
            var selectList = Regex.Match(sql, @"^select\s(.*?)\sfrom\s", RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);
            Assert.True(selectList.Success, sql);
            var table = new DataTable();
            // Select items are split on a comma followed by a newline. Each column takes the last
            // bracketed name on its line, so "i.[Name] as [ItemName]" becomes ItemName.
            foreach (var column in selectList.Groups[1].Value.Split(new[] { ",\n" }, System.StringSplitOptions.None))
                table.Columns.Add(Regex.Match(column, @"\[(\w+)\]\s*$").Groups[1].Value);
            // Each row dictionary must hold a key for every selected column; a column it lacks
            // throws, failing the test.
            foreach (var row in rows)
                table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => row[c.ColumnName]).ToArray());
            return table;
        }

        [Fact]
        public void Lists_the_sync_schemas_items_with_their_objects_and_checks_only_views()
        {
            string sent = null;
            // The SQL is captured in sent when LastDataTable is called; every other call answers
            // null.
            var sync = new FakeSqlConnection
            {
                Answer = (m, a) => m != "LastDataTable" ? null : ResultOf(sent = (string)a[0],
                    new Dictionary<string, object> { ["ID"] = 7, ["SourceID"] = 3, ["SourceName"] = "Sales", ["ItemName"] = "Orders", ["ObjectName"] = "Sales_Orders", ["IsExisty"] = true, ["IsView"] = false },
                    new Dictionary<string, object> { ["ID"] = 8, ["SourceID"] = 3, ["SourceName"] = "Sales", ["ItemName"] = "Open", ["ObjectName"] = "Sales_Open", ["IsExisty"] = true, ["IsView"] = true })
            };
            // Any object asked about reads as not selectable.
            var cached = AutoFake.Of<IWrappedSqlConnection>().On("IsSelectable", _ => false);
            var repository = new SyncItemRepository(
                AutoFake.Of<ISyncSqlConnectionCache>().On("get_WrappedSqlConnection", _ => cached.Object).As<ISyncSqlConnectionCache>(),
                AutoFake.Of<IIsolatedReadUncommittedSyncSqlConnectionFactory>().On("CreateSqlConnection", _ => sync.Connection).As<IIsolatedReadUncommittedSyncSqlConnectionFactory>());

            var items = repository.GetSyncItems().ToList();

            Assert.DoesNotContain("{", sent);
            // The listing has to read the Item table of the sync schema.
            Assert.Contains("[sync].[Item]", sent);
            // Orders, a table, maps as selectable; Open, a view, takes the cached answer false.
            Assert.Equal(new[] { (7, 3, "Sales", "Orders", "Sales_Orders", false, true), (8, 3, "Sales", "Open", "Sales_Open", true, false) },
                items.Select(i => (i.ItemID, i.SourceID, i.SourceName, i.ItemName, i.ObjectName, i.IsView, i.IsSelectable)));
            // One check, made with the schema "sync" and the view's object name.
            Assert.Equal(new object[] { "sync", "Sales_Open" }, Assert.Single(cached.Calls, c => c.Member == "IsSelectable").Args);
        }
    }
}
