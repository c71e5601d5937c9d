/*
 * Tests how ExchangeRateAndSyncService handles a sync-ended event. Run builds the service from
 * Fake proxies and a FakeSqlConnection. The settings either return the serialized Config or
 * nothing, and the item repository resolves only ID 42, to an object whose QueryTarget is a fixed
 * table name. The connection cache hands back the fake connection. When the event's source matches
 * the configured one, the service should select every row of that target and pass the table with
 * Config's values to SetExchangeRates. Otherwise neither fake records a call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.FSServices;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Tests.Database;
using Shared.EventBus.EventInterfaces;
using Xunit;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// Exchange rates are reloaded from the configured sync item when its source finishes syncing;
    /// other sources, and a missing configuration, leave the rates alone.
    /// </summary>
    public class ExchangeRateAndSyncServiceTests
    {
        /// <summary>
        /// Source Name must match the event's SourceName, and Item ID 42 is the only ID the item
        /// repository fake resolves.
        /// </summary>
        private static readonly ExchangeRateSyncSourceConfig Config = new ExchangeRateSyncSourceConfig
        {
            Source = new CommonSourceData { ID = 4, Name = "FX rates" },
            Item = new CommonSourceData { ID = 42, Name = "Daily" },
            ReportingCurrency = "GBP",
            FromCurrencies = new Dictionary<int, string> { [1] = "USD", [2] = "EUR" },
            BaseIsReportingCurrency = true,
            DateIndex = 3,
        };

        private class Run
        {
            public Fake<IExchangeRateService> Rates = new Fake<IExchangeRateService>();
            public FakeSqlConnection Sync = new FakeSqlConnection();
            public DataTable Table = new DataTable();
            public ExchangeRateAndSyncService Service;

            public Run(bool configured)
            {
                // Only calls named DataTable get the shared Table. The test can then check by
                // reference that the very table read reaches SetExchangeRates.
                Sync.Answer = (method, args) => method == "DataTable" ? Table : null;
                // Every call on the settings fake gets the same answer whatever its name: one
                // ExchangeRatesSyncConfig setting when configured, otherwise an empty array.
                var settings = new Fake<ISettingContext>((method, args) => configured
                    ? new[] { new Setting { Name = "ExchangeRatesSyncConfig", Value = ExchangeRateSyncSourceConfig.Serialize(Config) } }
                    : new Setting[0]);
                var dbObject = new Fake<ISyncItemDbObject>((method, args) => method == "get_QueryTarget" ? "[sync].[FX_rates_Daily]" : null);
                // args[0] is cast to int, so every call on this fake must pass an int first. ID 42
                // gives Some, and any other ID gives None.
                var dbObjects = new Fake<ISyncItemDatabaseObjectRepository>((method, args) =>
                    (int)args[0] == 42 ? Maybe<ISyncItemDbObject>.From(dbObject.Object) : Maybe<ISyncItemDbObject>.None);
                var cache = new Fake<global::Shared.Sql.Connection.ISyncSqlConnectionCache>((method, args) => Sync.Connection);
                Service = new ExchangeRateAndSyncService(Rates.Object, dbObjects.Object, cache.Object, settings.Object);
            }
        }

        private static ISyncSourceSyncEndedEvent Ended(string sourceName) =>
            new Fake<ISyncSourceSyncEndedEvent>((method, args) => method == "get_SourceName" ? sourceName : null).Object;

        [Fact]
        public void ReloadsTheRatesFromTheConfiguredItemWhenItsSourceEnds()
        {
            var run = new Run(configured: true);

            run.Service.HandleSyncItemUpdateEvent(Ended("FX rates"));

            Assert.Equal("SELECT * FROM [sync].[FX_rates_Daily]", run.Sync.Calls.Single(c => c.Method == "DataTable").Sql);
            var args = run.Rates.Calls.Single(c => c.Method == "SetExchangeRates").Args;
            // Positions follow SetExchangeRates' arguments: the table, the reporting currency, the
            // from-currency map keyed by ID, the base-is-reporting flag and the date index, all
            // matching Config.
            Assert.Same(run.Table, args[0]);
            Assert.Equal("GBP", args[1]);
            Assert.Equal("EUR", ((IDictionary<int, string>)args[2])[2]);
            Assert.Equal(true, args[3]);
            Assert.Equal(3, args[4]);
        }

        /// <summary>
        /// Sales differs from the configured source name. The second row has the matching name but
        /// no stored configuration.
        /// </summary>
        [Theory]
        [InlineData(true, "Sales")]
        [InlineData(false, "FX rates")]
        public void LeavesTheRatesAloneForOtherSourcesOrWithoutAConfiguration(bool configured, string sourceName)
        {
            var run = new Run(configured);

            run.Service.HandleSyncItemUpdateEvent(Ended(sourceName));

            Assert.Empty(run.Rates.Calls);
            // No query is made either, so the source and configuration check comes before the sync
            // connection is used.
            Assert.Empty(run.Sync.Calls);
        }
    }
}
