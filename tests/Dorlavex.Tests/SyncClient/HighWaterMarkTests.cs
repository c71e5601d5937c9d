/*
 * Tests how ODBCQueryDataItem.GetSubmittableQuery fills high-water-mark placeholders in a SQL
 * Server query from the item's stored mark. {{_HWM_}} becomes a filter on the mark column, while
 * {{_HWM_VALUE_}} and {{_HWM_VALUE_RAW_}} insert the mark itself. A placeholder outside the ByKey
 * and RealTime process types is refused.
 */
using System;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    public class HighWaterMarkTests
    {
        /// <summary>
        /// The mark column name contains a space, so the expected filters show it bracketed. The
        /// mark is stored already formatted as a SQL literal, quotes included.
        /// </summary>
        private static ODBCQueryDataItem SqlServerItem(string processType, string query, string hwmValue) => new ODBCQueryDataItem
        {
            DatabaseProperties = new DatabaseProperties { DatabaseType = "SQL Server", Server = "127.0.0.1", DatabaseName = "Sales" },
            Query = query,
            IncrementalProcessType = processType,
            HighWaterMarkColumnName = "Modified At",
            HighWaterMarkValue = hwmValue
        };

        /// <summary>
        /// With a mark, ByKey and RealTime both give column &gt;= value. With none, (1 = 1) is
        /// always true, so the query is unfiltered.
        /// </summary>
        [Theory]
        [InlineData("ByKey", "'2024-05-01'", "SELECT * FROM Orders WHERE [Modified At] >= '2024-05-01'")]
        [InlineData("RealTime", "42", "SELECT * FROM Orders WHERE [Modified At] >= 42")]
        [InlineData("ByKey", null, "SELECT * FROM Orders WHERE (1 = 1)")]
        public void Incremental_query_gets_the_stored_high_water_mark_as_its_filter(string processType, string hwmValue, string expected)
        {
            var item = SqlServerItem(processType, "SELECT * FROM Orders WHERE {{_HWM_}}", hwmValue);

            Assert.Equal(expected, item.GetSubmittableQuery(new NoOpParametersProvider()));
        }

        [Fact]
        public void Value_placeholders_take_the_mark_quoted_and_raw()
        {
            var item = SqlServerItem("ByKey", "SELECT * FROM Orders WHERE Modified > {{_HWM_VALUE_}} AND Tag <> '{{_HWM_VALUE_RAW_}}'", "'2024-05-01'");

            // VALUE inserts the stored literal as is. RAW drops its outer quotes, so it can sit
            // inside quotes written in the query.
            Assert.Equal("SELECT * FROM Orders WHERE Modified > '2024-05-01' AND Tag <> '2024-05-01'", item.GetSubmittableQuery(new NoOpParametersProvider()));
        }

        [Fact]
        public void A_high_water_mark_placeholder_outside_an_incremental_by_key_sync_is_refused()
        {
            var item = SqlServerItem("ByDate", "SELECT * FROM Orders WHERE {{_HWM_}}", "'2024-05-01'");

            // ByDate throws NotSupportedException even though a mark is stored.
            Assert.Throws<NotSupportedException>(() => item.GetSubmittableQuery(new NoOpParametersProvider()));
        }
    }
}
