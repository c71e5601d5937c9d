/*
 * Runs LoadAccountMappingsDataTableIntoSyncItem.Handle against a RecordingSyncApi and checks the
 * recorded call sequence. Source and item names come from AccountMappingSyncDetails for IDs 7 and
 * 3 and are expected to equal the two constants. A normal run starts the source, then the item,
 * loads the table by key, then ends the item and the source. A failing step must still end the
 * source last, and it ends the item only if the item's start succeeded.
 */
using System;
using System.Data;
using Dorlavex.Master.Contexts.FinancialStatements;
using Xunit;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// A statement's account mappings go into its sync item keyed by AccountId, inside a started
    /// source and item that are always ended again, also when a step fails.
    /// </summary>
    public class LoadAccountMappingsIntoSyncItemTests
    {
        private const string Source = "Dorlavex_FS_CustomAccountMappingSource_7";
        private const string Item = "FINANCIAL_STATEMENT_3";

        private static LoadAccountMappingsDataTableIntoSyncItemCommand Command(RecordingSyncApi sync, DataTable table) =>
            new LoadAccountMappingsDataTableIntoSyncItemCommand
            {
                Sync = sync,
                DataTable = table,
                SyncSourceName = AccountMappingSyncDetails.GetAccountMappingSyncSourceName(7),
                SyncItemName = AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(3),
            };

        [Fact]
        public void LoadsTheMappingsByAccountIdBetweenStartAndEnd()
        {
            var sync = new RecordingSyncApi();
            var table = new DataTable();

            new LoadAccountMappingsDataTableIntoSyncItem().Handle(Command(sync, table));

            // The order is checked exactly, so any extra, missing or reordered call on the sync
            // API fails.
            Assert.Equal(new[]
            {
                $"Sources.Start {Source}",
                $"Items.Start {Source}/{Item}",
                $"Items.IncrementDataByKey {Source}/{Item}",
                $"Items.End {Source}/{Item}",
                $"Sources.End {Source}",
            }, sync.Calls);
            Assert.Same(table, sync.LastData);
            // AccountId is the only key column passed with the table.
            Assert.Equal(new[] { "AccountId" }, sync.LastKeyColumns);
        }

        [Theory]
        [InlineData("Items.IncrementDataByKey", true)]
        [InlineData("Items.Start", false)]
        public void AFailedStepStillEndsWhatWasStarted(string failingCall, bool itemWasStarted)
        {
            // Record adds the call before throwing, so the failing call itself still appears in
            // Calls.
            var sync = new RecordingSyncApi { FailOn = failingCall };

            Assert.Throws<InvalidOperationException>(() => new LoadAccountMappingsDataTableIntoSyncItem().Handle(Command(sync, new DataTable())));

            // A failed Items.Start leaves no item to end. A failure in the load after it must
            // still end the item.
            Assert.Equal(itemWasStarted, sync.Calls.Contains($"Items.End {Source}/{Item}"));
            Assert.Equal($"Sources.End {Source}", sync.Calls[sync.Calls.Count - 1]);
        }
    }
}
