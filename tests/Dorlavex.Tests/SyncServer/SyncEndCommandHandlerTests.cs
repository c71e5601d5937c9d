/*
 * Checks SyncEndCommandHandler, which closes a source's open log and, unless more processing is in
 * flight, sets the source status from the outcome of its item logs. Each test builds one source,
 * one log holding a single item log, and the handler over in-memory sets and a log repository,
 * then reads the entities back.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Exceptions;
using Dorlavex.Sync.Server.Source.SyncEnd;
using Shared.DateTimeProvider;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class SyncEndCommandHandlerTests
    {
        /// <summary>
        /// itemLogStatus decides the session's outcome, and logStatus lets a test start from a log
        /// that has already ended.
        /// </summary>
        private static (EFSource source, EFSourceLog log, SyncEndCommandHandler handler) Arrange(string itemLogStatus, string logStatus = "Syncing")
        {
            var source = new EFSource { ID = 5, Name = "Sales", Status = "Syncing", SyncInitiatedBy = "WebAPI" };
            var log = new EFSourceLog
            {
                ID = 50, SourceID = 5, Status = logStatus, StartDate = new DateTime(2024, 1, 1), Source = source,
                ItemLogs = new List<EFItemLog> { new EFItemLog { Status = itemLogStatus, Item = new EFItem { Name = "Orders" } } }
            };
            var logs = new InMemoryDbSet<EFSourceLog>(log);
            var handler = new SyncEndCommandHandler(
                new InMemoryDbSet<EFSource>(source),
                new SourceLogReadOnlyRepository(new SourceLogCache(logs)),
                new StandardDateTimeProvider());
            return (source, log, handler);
        }

        /// <summary>
        /// A finished item log makes the source Available and the log Finished; a failed one makes
        /// both Failed, and in either case SyncInitiatedBy is cleared.
        /// </summary>
        [Theory]
        [InlineData("Finished", "Available", "Finished")]
        [InlineData("Failed", "Failed", "Failed")]
        public void Classic_sync_end_closes_the_latest_log_and_sets_the_source_status_from_its_item_logs(string itemLogStatus, string sourceStatus, string logStatus)
        {
            var (source, log, handler) = Arrange(itemLogStatus);

            handler.Handle(TerminationCommandFactory.CreateSourceSyncEndCommandForClassicProcessing(5, false));

            Assert.Equal(sourceStatus, source.Status);
            Assert.Null(source.SyncInitiatedBy);
            Assert.Equal(logStatus, log.Status);
            Assert.NotNull(log.EndDate);
        }

        [Fact]
        public void Deferred_sync_end_with_processing_in_flight_closes_the_log_but_leaves_the_source_syncing()
        {
            var (source, log, handler) = Arrange("Finished");

            // Arguments are source 5, log 50, upload session 1, processing in flight, and no log
            // key; the log still closes but the source keeps Syncing.
            handler.Handle(TerminationCommandFactory.CreateSourceSyncEndCommandForDeferredProcessing(5, 50, 1L, true, null));

            Assert.Equal("Syncing", source.Status);
            Assert.Equal("Finished", log.Status);
        }

        [Fact]
        public void Ending_a_session_that_is_no_longer_open_fails()
        {
            // A log already Finished leaves no open session for source 5, so Handle throws instead
            // of closing it again.
            var (_, _, handler) = Arrange("Finished", logStatus: "Finished");

            Assert.Throws<OpenSessionNotFoundException>(() => handler.Handle(TerminationCommandFactory.CreateSourceSyncEndCommandForClassicProcessing(5, false)));
        }
    }
}
