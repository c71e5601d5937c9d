/*
 * Checks UploadSessionsRepository when a processing task reports issues against an upload session
 * looked up by its GUID. One session with two item tasks sits in an in-memory set: task 11 is
 * Processing and task 12 is Queued. A fixed clock and a context that only counts saves let the
 * test check the completion time stamped and how many saves happen.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.UploadSession;
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;
using Shared.Time;
using Xunit;

namespace Dorlavex.Tests.SyncServer
{
    public class UploadSessionIssuesTests
    {
        /// <summary>
        /// Clock fixed at one instant, given for both UTC and local, so the completion time can be
        /// compared exactly.
        /// </summary>
        private class FixedClock : IClock
        {
            public DateTimeOffset UtcNow => new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.Zero);
            public DateTimeOffset LocalNow => UtcNow;
        }

        /// <summary>
        /// Context that counts SaveChanges calls; every other member throws, so the test fails if
        /// the repository reaches for transactions, connections or raw sets.
        /// </summary>
        private class CountingContext : ISyncDbContext
        {
            public int Saves { get; private set; }
            public int SaveChanges() => ++Saves;
            public IDbContextTransactionWrapper BeginTransaction() => throw new NotSupportedException();
            public IDbContextConnectionWrapper DbContextConnectionWrapper => throw new NotSupportedException();
            public DbSet<TEntity> Set<TEntity>() where TEntity : class => throw new NotSupportedException();
            public IDbEntityEntryWrapper WrappedEntry(object entity) => throw new NotSupportedException();
            public System.Data.Entity.Database Database => throw new NotSupportedException();
        }

        /// <summary>
        /// GUID the session is created with and looked up by; the unknown-session test asks with a
        /// newly generated GUID instead.
        /// </summary>
        private static readonly Guid SessionGuid = Guid.NewGuid();

        private static EFUploadSession Session(bool forceTermination)
        {
            var session = new EFUploadSession { ID = 3, SourceID = 5, SessionGuid = SessionGuid, ForceTermination = forceTermination };
            session.ItemUploadSessions.Add(new EFItemUploadSession { ItemProcessingTask = new EFItemProcessingTask { ID = 11, Status = "Processing" } });
            session.ItemUploadSessions.Add(new EFItemUploadSession { ItemProcessingTask = new EFItemProcessingTask { ID = 12, Status = "Queued" } });
            return session;
        }

        [Fact]
        public void An_item_issue_fails_the_reporting_task_forces_termination_and_is_saved_once()
        {
            var session = Session(forceTermination: false);
            var context = new CountingContext();
            var repository = new UploadSessionsRepository(new InMemoryDbSet<EFUploadSession>(session), new FixedClock(), context);

            // Value is read straight away because the session is known to exist here.
            var forIssues = repository.GetUploadSessionForNewIssues(SessionGuid).Value;
            forIssues.ReportItemIssue(IssueDetail.From("Column Amount holds text."), 11);
            // Reporting the same detail for the same task a second time must not add a second
            // issue.
            forIssues.ReportItemIssue(IssueDetail.From("Column Amount holds text."), 11);
            // Both reports are held on the object and written with a single save.
            repository.Save(forIssues);

            Assert.Equal(new[] { "Column Amount holds text." }, session.UploadSessionIssues.Select(i => i.Detail));
            Assert.True(session.ForceTermination);
            var tasks = session.ItemUploadSessions.Select(s => s.ItemProcessingTask).OrderBy(t => t.ID).ToList();
            // Only task 11, the one that reported, is failed and stamped; task 12 stays Queued
            // with no completion time.
            Assert.Equal(new[] { "Failed", "Queued" }, tasks.Select(t => t.Status));
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), tasks[0].CompleteTime);
            Assert.Null(tasks[1].CompleteTime);
            Assert.Equal(1, context.Saves);
        }

        [Fact]
        public void Issues_of_an_unknown_session_are_dropped()
        {
            var repository = new UploadSessionsRepository(new InMemoryDbSet<EFUploadSession>(Session(false)), new FixedClock(), new CountingContext());

            // An unknown GUID gives an empty result rather than an exception, so the issues have
            // nowhere to go.
            Assert.True(repository.GetUploadSessionForNewIssues(Guid.NewGuid()).HasNoValue);
        }
    }
}
