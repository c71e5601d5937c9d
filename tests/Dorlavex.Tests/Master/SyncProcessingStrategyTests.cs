/*
 * Checks how ETLSyncProcessingStrategySetting validates and reads the processing strategy, and how
 * SyncFeatureFlagRepository derives the part-file versioning flag from that strategy and its own
 * setting. Both read from a stub IBaseSettingContext that holds global values in a dictionary.
 * Only the two global readers are implemented and every other member throws, so the code under
 * test must work from global values alone.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Sync.Processing.Settings;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The ETL sync processing strategy setting and the part-file versioning flag that hangs off it.
    /// </summary>
    public class SyncProcessingStrategyTests
    {
        /// <summary>
        /// Stands in for the settings context with an in-memory global store; writes and user or
        /// database reads are not needed here and throw.
        /// </summary>
        private class Store : IBaseSettingContext
        {
            /// <summary>
            /// Keys compare ignoring case, so a name read in a different case than it was stored in
            /// still finds its value.
            /// </summary>
            public Dictionary<string, string> Global { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string GetGlobalSettingValueOrDefault(string name) => Global.TryGetValue(name, out var v) ? v : null;
            /// <summary>
            /// bool.Parse throws on anything but true or false (in any case), so stored flags must
            /// be one of those; a missing name returns the default.
            /// </summary>
            public bool FindGlobalValue_Bool(string name, bool defaultValue = false) => Global.TryGetValue(name, out var v) ? bool.Parse(v) : defaultValue;

            public int? FindGlobalValue_Int(string name) => throw new NotSupportedException();
            public void SetGlobalValue(string name, string value, bool encrypted = false) => throw new NotSupportedException();
            public void SetGlobalValue_Bool(string name, bool value) => throw new NotSupportedException();
            public void SetGlobalValue_Int(string name, int value) => throw new NotSupportedException();
            public T GetGlobalSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetCurrentUserSettingValueOrDefault(string name) => throw new NotSupportedException();
            public T GetCurrentUserSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetDatabaseSettingValueOrDefault(string name, int databaseID) => throw new NotSupportedException();
            public T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID) => throw new NotSupportedException();
            public bool FindFeatureFlagSettingForCurrentUser(string settingName, bool defaultValue = false) => throw new NotSupportedException();
            public bool FindFeatureFlagSettingForUser(string settingName, int userID, bool defaultValue = false) => throw new NotSupportedException();
            public IList<T> FindGlobalValue_List<T>(string name) => throw new NotSupportedException();
            public string FindUserValue(string name, int userID) => throw new NotSupportedException();
            public int? FindUserIDBySettingValue(string name, string value) => throw new NotSupportedException();
            public void RemoveUserSetting(string name, int userID) => throw new NotSupportedException();
            public void SetUserValue(string name, int userID, string value, bool encrypted = false) => throw new NotSupportedException();
            public void SetGlobalValue_List<T>(string name, IList<T> value) => throw new NotSupportedException();
            public void SetSettingValue(EFSetting setting, string name, string value, int? databaseID = null, bool isEncrypted = false) => throw new NotSupportedException();
        }

        [Theory]
        [InlineData("Comparative", true)]
        [InlineData("deferred_blockonitem", true)]
        [InlineData("4", false)]
        [InlineData("Sideways", false)]
        public void Only_named_strategies_are_valid_values(string value, bool valid)
        {
            // Names match ignoring case, so 'deferred_blockonitem' passes; a number such as '4' is
            // refused, as is an unknown name.
            Assert.Equal(valid, ETLSyncProcessingStrategySetting.ValidateValue(value).IsSuccess);
        }

        [Fact]
        public void The_stored_strategy_is_read_and_an_unset_one_is_FIFO()
        {
            var store = new Store();
            // An empty store gives FIFO.
            Assert.Equal(SyncProcessingStrategy.FIFO, new ETLSyncProcessingStrategySetting(store).TypedValue);

            store.Global["ETL_Sync_Processing_Strategy"] = "Comparative";
            Assert.Equal(SyncProcessingStrategy.Comparative, new ETLSyncProcessingStrategySetting(store).TypedValue);
        }

        [Theory]
        [InlineData(null, null, true)]
        [InlineData("Classic", "false", true)]
        [InlineData("Comparative", null, false)]
        [InlineData("Comparative", "true", true)]
        public void Part_file_versioning_is_off_only_for_the_comparative_strategy_without_the_flag(string strategy, string flag, bool on)
        {
            var store = new Store();
            if (strategy != null) store.Global["ETL_Sync_Processing_Strategy"] = strategy;
            if (flag != null) store.Global["Feature_PartFileVersioning"] = flag;

            // Per row: with no strategy, or Classic even with the flag false, versioning is on;
            // under Comparative it follows the flag and is off when the flag is absent.
            Assert.Equal(on, new SyncFeatureFlagRepository(store).Feature_PartFileVersioning);
        }
    }
}
