/*
 * Checks how a sync session starts. SourceSyncStartCommandHandler moves the source to Syncing,
 * records who started it and adds one source log, while the start mode decides whether an upload
 * session is opened and whether part storage hears of the start. The duplicate-sync decorator is
 * tested on its own. It wraps a counting inner handler and sees a single earlier source log. The
 * tests show it cancels that session and its open item logs when unfinished, writes one central
 * log entry, and passes the command on in every case shown. All fakes are in-memory sets, so
 * results are read straight from the entity objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server;
using Dorlavex.Sync.Server.Source.SyncCancel;
using Dorlavex.Sync.Server.Source.SyncStart;
using Shared.CQS;
using Shared.DateTimeProvider;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class SessionStartTests
    {
        /// <summary>
        /// Stands in for the central sync-log API, keeping every LogSync it receives so a test can
        /// count and inspect them.
        /// </summary>
        private class RecordingLogSyncAPI : ILogSyncAPI
        {
            public List<LogSync> Created { get; } = new List<LogSync>();
            public void Create(LogSync model) => Created.Add(model);
        }

        /// <summary>
        /// Inner handler for the decorator; it only counts calls, so Handled shows whether the
        /// decorator passed the command through after its own work.
        /// </summary>
        private class RecordingHandler : ICommandHandler<SourceSyncStartCommand>
        {
            public int Handled { get; private set; }
            public void Handle(SourceSyncStartCommand command) => Handled++;
        }

        /// <summary>
        /// Builds a start command for source 5 and user 9, with client version 4.1 and initiator
        /// WebAPI. The assertions below check these same values on the source and its new log, so
        /// changing one here means changing them there.
        /// </summary>
        private static SourceSyncStartCommand StartCommand(SourceSessionStartMode mode) =>
            new SourceSyncStartCommand(5, 9, new SourceStartRequest { ClientName = "Sync client", ClientVersion = "4.1", ClientHostname = "host" }, mode, "WebAPI");

        /// <summary>
        /// Each row gives a start mode and the two effects it should have. Only deferred Web API
        /// processing opens an upload session. Every mode but custom actions tells part storage a
        /// sync started, which the test reads from FakePartStorage.SyncStarts.
        /// </summary>
        [Theory]
        [InlineData(SourceSessionStartMode.DeferredProcessingWebApi, true, true)]
        [InlineData(SourceSessionStartMode.ClassicProcessing, false, true)]
        [InlineData(SourceSessionStartMode.CustomActions, false, false)]
        public void Sync_start_marks_the_source_syncing_and_opens_a_log(SourceSessionStartMode mode, bool opensUploadSession, bool clearsParts)
        {
            var source = new EFSource { ID = 5, Name = "Sales", Status = "Available" };
            var logs = new InMemoryDbSet<EFSourceLog>();
            var uploadSessions = new InMemoryDbSet<EFUploadSession>();
            var storage = new FakePartStorage();

            // The handler finds source 5 in its set and adds to the shared logs and uploadSessions
            // sets, which the assertions then read back.
            new SourceSyncStartCommandHandler(new InMemoryDbSet<EFSource>(source), logs, uploadSessions, storage).Handle(StartCommand(mode));

            Assert.Equal("Syncing", source.Status);
            Assert.Equal("WebAPI", source.SyncInitiatedBy);
            var log = Assert.Single(logs);
            // Comparing tuples checks the four log fields in one assertion and shows them together
            // when any differs.
            Assert.Equal(("Syncing", 9, 5, "4.1"), (log.Status, log.UserID, log.SourceID, log.ClientVersion));
            Assert.Equal(opensUploadSession, uploadSessions.Any());
            if (opensUploadSession)
            {
                var session = uploadSessions.Single();
                Assert.Equal(("Open", "Pending"), (session.Status, session.ProcessFlag));
                // The upload session must reference the very log created by this start, so the two
                // stay linked.
                Assert.Same(log, session.SourceLog);
                Assert.NotEqual(Guid.Empty, session.SessionGuid);
            }
            Assert.Equal(clearsParts, storage.SyncStarts.Contains(source));
        }

        /// <summary>
        /// Builds an earlier source log with the given log and session statuses, holding two
        /// Syncing item logs: item log 1's upload part is Open and item log 2's is Complete. The
        /// recording inner handler is wrapped in the duplicate-sync decorator, which finds that log
        /// through a SourceLogCache.
        /// </summary>
        private static (EFSourceLog log, EFUploadSession session, RecordingLogSyncAPI logSync, RecordingHandler inner, DeferredProcessingCancelDuplicateSyncDecorator decorator)
            ArrangeDuplicate(string logStatus, string sessionStatus)
        {
            var openItemLog = new EFItemLog { ID = 1, Status = "Syncing" };
            var closedItemLog = new EFItemLog { ID = 2, Status = "Syncing" };
            var session = new EFUploadSession { Status = sessionStatus };
            // Item upload sessions link to item logs by ItemLogID; only item 1's part is Open, so
            // only item log 1 is expected to be cancelled.
            session.ItemUploadSessions.Add(new EFItemUploadSession { ItemLogID = 1, Status = "Open" });
            session.ItemUploadSessions.Add(new EFItemUploadSession { ItemLogID = 2, Status = "Complete" });
            var log = new EFSourceLog
            {
                ID = 50, SourceID = 5, Status = logStatus, StartDate = new DateTime(2024, 1, 1),
                Source = new EFSource { ID = 5, Name = "Sales" }, UploadSession = session,
                ItemLogs = new List<EFItemLog> { openItemLog, closedItemLog }
            };
            var logSync = new RecordingLogSyncAPI();
            var inner = new RecordingHandler();
            var decorator = new DeferredProcessingCancelDuplicateSyncDecorator(
                inner, new SourceLogCache(new InMemoryDbSet<EFSourceLog>(log)), new DeferredProcessingCancellationHelper(), logSync, new StandardDateTimeProvider());
            return (log, session, logSync, inner, decorator);
        }

        [Fact]
        public void A_new_sync_cancels_the_unfinished_session_before_it_and_its_open_item_logs()
        {
            // Syncing with an Open upload session is the unfinished case that the new start must
            // cancel.
            var (log, session, logSync, inner, decorator) = ArrangeDuplicate("Syncing", "Open");

            decorator.Handle(StartCommand(SourceSessionStartMode.DeferredProcessingWebApi));

            Assert.Equal("Canceled", log.Status);
            Assert.NotNull(log.EndDate);
            // Item log 2 stays Syncing because its upload part is already Complete; the
            // cancellation follows the open upload parts, not the item log status.
            Assert.Equal(new[] { "Canceled", "Syncing" }, log.ItemLogs.OrderBy(l => l.ID).Select(l => l.Status));
            Assert.Equal("Canceled", session.Status);
            Assert.Equal(new[] { "Canceled", "Complete" }, session.ItemUploadSessions.Select(s => s.Status));
            // Exactly one central entry is written, named after the earlier log's source.
            Assert.Equal("Sales", Assert.Single(logSync.Created).SourceName);
            Assert.Equal(1, inner.Handled);
        }

        /// <summary>
        /// Ended sessions, finished or failed, are left untouched and no central entry is written,
        /// yet the inner handler still runs once.
        /// </summary>
        [Theory]
        [InlineData("Finished", "Complete")]
        [InlineData("Failed", "Failed")]
        public void A_new_sync_leaves_an_ended_session_alone(string logStatus, string sessionStatus)
        {
            var (log, session, logSync, inner, decorator) = ArrangeDuplicate(logStatus, sessionStatus);

            decorator.Handle(StartCommand(SourceSessionStartMode.DeferredProcessingWebApi));

            Assert.Equal(logStatus, log.Status);
            Assert.Equal(sessionStatus, session.Status);
            Assert.Empty(logSync.Created);
            Assert.Equal(1, inner.Handled);
        }
    }
}
