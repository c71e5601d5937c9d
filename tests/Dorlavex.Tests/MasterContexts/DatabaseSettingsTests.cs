/*
 * Tests SettingsManager<EFSetting> over an EFDatabase. Values written through one manager land in
 * the entity's Settings collection, so a fresh manager on the same entity reads them back,
 * matching names without regard to case. A blank value removes the entry, and IsSyncPending is
 * checked against three statuses.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.Settings;
using Xunit;

namespace Dorlavex.Tests.MasterContexts
{
    /// <summary>
    /// A database's own settings (e.g. UseABSwapMethod, read by DatabaseContext) kept on the database
    /// entity and managed through SettingsManager; and its sync-pending state.
    /// </summary>
    public class DatabaseSettingsTests
    {
        [Fact]
        public void A_database_setting_is_stored_on_the_database_and_read_back()
        {
            var database = new EFDatabase();

            new SettingsManager<EFSetting>(database).SetBooleanSetting("UseABSwapMethod", true);

            Assert.Single(database.Settings);
            // Lower-case name against the stored UseABSwapMethod, so the lookup must ignore case.
            Assert.True(new SettingsManager<EFSetting>(database).GetBooleanSetting("useabswapmethod"));
        }

        [Fact]
        public void A_blank_value_removes_the_setting_so_the_default_applies()
        {
            var database = new EFDatabase();
            var settings = new SettingsManager<EFSetting>(database);
            settings.Update("UseABSwapMethod", "True");

            // A value of only whitespace counts as blank.
            settings.Update("UseABSwapMethod", " ");

            Assert.Empty(database.Settings);
            // With the entry gone, the supplied default is what comes back.
            Assert.True(new SettingsManager<EFSetting>(database).GetBooleanSetting("UseABSwapMethod", defaultValue: true));
        }

        [Theory]
        [InlineData(DatabaseStatuses.SyncPending, true)]
        [InlineData(DatabaseStatuses.Queued, false)]
        [InlineData(null, false)]
        public void Sync_pending_follows_the_status(string status, bool expected)
        {
            // A null status gives false rather than throwing.
            Assert.Equal(expected, new EFDatabase { Status = status }.IsSyncPending);
        }
    }
}
