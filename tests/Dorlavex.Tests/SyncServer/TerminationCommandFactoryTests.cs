/*
 * Checks the command objects TerminationCommandFactory builds for the two processing styles: which
 * TerminationMode each gets from the in-flight flag, and which IDs and keys each carries.
 */
using Dorlavex.Sync.Server;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    /// <summary>
    /// A session's end or failure sets the item's or source's status (the handlers' TerminateAllSyncingSession and
    /// RetainPendingTasks branches) only when no more processing is in flight.
    /// </summary>
    public class TerminationCommandFactoryTests
    {
        /// <summary>
        /// Each of the four deferred commands must take its status-setting mode exactly when
        /// hasMoreProcessingInFlight is false. Item commands use TerminateAllSyncingSession and
        /// source commands use RetainPendingTasks.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void Deferred_processing_sets_status_only_when_nothing_more_is_in_flight(bool hasMoreProcessingInFlight, bool setsStatus)
        {
            Assert.Equal(setsStatus, TerminationCommandFactory.CreateItemSyncEndCommandForDeferredProcessing(1, 2, null, hasMoreProcessingInFlight).Mode == TerminationMode.TerminateAllSyncingSession);
            Assert.Equal(setsStatus, TerminationCommandFactory.CreateItemSyncFailCommandForDeferredProcessing(1, 2, "x", hasMoreProcessingInFlight).Mode == TerminationMode.TerminateAllSyncingSession);
            Assert.Equal(setsStatus, TerminationCommandFactory.CreateSourceSyncEndCommandForDeferredProcessing(1, 2, 3L, hasMoreProcessingInFlight, "key").Mode == TerminationMode.RetainPendingTasks);
            Assert.Equal(setsStatus, TerminationCommandFactory.CreateSourceSyncFailCommandForDeferredProcessing(1, 2, 3L, "x", hasMoreProcessingInFlight, "key").Mode == TerminationMode.RetainPendingTasks);
        }

        [Fact]
        public void Classic_processing_always_sets_status_and_leaves_the_log_to_be_found_as_the_latest()
        {
            // Classic commands take no in-flight flag and name no log or upload session, which
            // leaves the handlers to use the latest log.
            var itemEnd = TerminationCommandFactory.CreateItemSyncEndCommandForClassicProcessing(7, 3);
            var sourceFail = TerminationCommandFactory.CreateSourceSyncFailCommandForClassicProcessing(9, true, "boom");

            Assert.Equal(TerminationMode.TerminateAllSyncingSession, itemEnd.Mode);
            Assert.True(itemEnd.ItemLogID.HasNoValue);
            Assert.Equal(TerminationMode.RetainPendingTasks, sourceFail.Mode);
            Assert.True(sourceFail.SourceLogID.HasNoValue);
            Assert.True(sourceFail.UploadSessionID.HasNoValue);
            // The adhoc flag passed as true reaches the command unchanged.
            Assert.True(sourceFail.IsAdhoc);
        }

        [Fact]
        public void Deferred_processing_names_the_session_to_close()
        {
            // Arguments map in order to source 1, log 22, upload session 333, nothing in flight,
            // and the log file key.
            var sourceEnd = TerminationCommandFactory.CreateSourceSyncEndCommandForDeferredProcessing(1, 22, 333L, false, "logs/1");

            Assert.Equal(22, sourceEnd.SourceLogID.Value);
            Assert.Equal(333L, sourceEnd.UploadSessionID.Value);
            Assert.Equal("logs/1", sourceEnd.LogFilePartialKey);
        }
    }
}
