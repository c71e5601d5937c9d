/*
 * Stores the exchange rate sync configuration and reads exchange rates by target currency. A POST
 * first serialises the posted config into the global setting named "ExchangeRatesSyncConfig". It
 * then logs the change together with client info parsed from the caller's user agent. Only after
 * that does it hand the same config to the master exchange-rate-and-sync service. The GET action
 * queries the rates whose to-currency matches the route segment.
 */
using Dorlavex.Controllers.API.Serialisation;
using Dorlavex.FS.Handlers.ExchangeRate;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Server.ItemData;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using UAParser;
using Dorlavex.Loggers;

namespace Dorlavex.Controllers.API.Databases.FSCustomStatements
{
    [RoutePrefix("api/exchangeRates")]
    public class ExchangeRatesController : BaseApiController
    {
        private IDatabaseAuthoriser DatabaseAuthoriser { get; }
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }
        private ISettingContext Settings { get; }
        public ExchangeRatesController(
            IDatabaseAuthoriser databaseAuthoriser,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            ISyncSqlConnectionCache syncSqlConnectionCache,
            ISettingContext settings)
        {
            DatabaseAuthoriser = databaseAuthoriser;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            Settings = settings;
        }

        [HttpPost]
        [Route("")]
        public void SetExchangeRates([FromBody] ExchangeRateSyncSourceConfig exchangeRateSyncSourceConfig)
        {
            // The setting is written and logged before the service call, so if SetExchangeRates
            // throws, the stored setting already holds the new value.
            UpdateSyncConfigSettings(exchangeRateSyncSourceConfig);
            AppContext.Master.ExchangeRateAndSyncService.SetExchangeRates(exchangeRateSyncSourceConfig);
        }

        [HttpGet]
        [Route("{toCurrency}")]
        public IEnumerable<ExchangeRate> GetAll(string toCurrency)
        {
            // toCurrency is passed on exactly as it appears in the URL; no case or format change
            // happens here.
            return AppContext.Master.ExchangeRateService.GetExchangeRatesByToCurrency.Handle(new GetExchangeRatesByToCurrencyQuery { ToCurrency = toCurrency });
        }

        private void UpdateSyncConfigSettings(ExchangeRateSyncSourceConfig exchangeRateSyncSourceConfig)
        {
            // The same serialised string is both stored as the setting value and written to the
            // log.
            var currencyCodes = ExchangeRateSyncSourceConfig.Serialize(exchangeRateSyncSourceConfig);
            // Saved as a user-managed global setting, with the current username recorded as
            // ChangedBy.
            Settings.CreateOrUpdateUserManagedGlobalSetting(
                new Setting
                {
                    Name = "ExchangeRatesSyncConfig",
                    Value = currencyCodes,
                    ChangedBy = AppContext.Username,
                });
            LogSettingChange("ExchangeRatesSyncConfig", currencyCodes);
        }

        private void LogSettingChange(string settingName, string settingValue)
        {
            // A missing User-Agent header becomes an empty string, so the parser always gets a
            // non-null input.
            var userAgent = Request.Headers.UserAgent?.ToString() ?? "";
            // UAParser's default parser turns the header into client info (browser, OS, device)
            // for the log entry.
            var uaParser = Parser.GetDefault();
            var clientInfo = uaParser.Parse(userAgent);
            DorlavexLogger.LogUserSettingChange(AppContext, settingName, settingValue, clientInfo);
        }
    }
}
