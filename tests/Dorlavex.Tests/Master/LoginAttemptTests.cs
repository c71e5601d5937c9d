/*
 * Drives UserLoginAttemptContext against an in-memory Store that acts as the database, the insert
 * and delete targets and the clock at once, so every row the context writes lands in one list the
 * tests can inspect. Each test builds a fresh context through Create, records failures with
 * FailLoginAttempt, moves time by setting Store.Now, and then asks TryLoginAttempt for an Allowed
 * or Denied answer. Failures build up per username, so calls for one name must run in order
 * against one Store.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Values;
using Shared.DateTimeProvider;
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Sign-in throttling and lock-out through UserLoginAttemptContext, with the attempts kept in a list.
    /// </summary>
    public class LoginAttemptTests
    {
        /// <summary>
        /// Implements only the members the context is driven through here; the rest throw
        /// NotSupportedException, so an unexpected call fails the test instead of passing silently.
        /// </summary>
        private class Store : IDbContext, IInsert<EFUserLoginAttempt>, IDelete<EFUserLoginAttempt>, IDateTimeProvider
        {
            public List<EFUserLoginAttempt> Rows { get; } = new List<EFUserLoginAttempt>();
            /// <summary>
            /// A fixed start time lets the expected retry moments be computed exactly; tests move
            /// it forward to simulate elapsed time.
            /// </summary>
            public DateTimeOffset Now { get; set; } = new DateTimeOffset(2026, 1, 1, 12, 0, 0, TimeSpan.Zero);

            public EFUserLoginAttempt Insert(EFUserLoginAttempt entity) { Rows.Add(entity); return entity; }
            public IQueryable<EFUserLoginAttempt> Insert(IQueryable<EFUserLoginAttempt> entities) => throw new NotSupportedException();
            public EFUserLoginAttempt Delete(EFUserLoginAttempt entity) { Rows.Remove(entity); return entity; }
            public IQueryable<EFUserLoginAttempt> Delete(IQueryable<EFUserLoginAttempt> entities)
            {
                // The query is materialised first so rows are removed only after it has been read;
                // removing from Rows while a query built over Rows was still being enumerated
                // would break that enumeration.
                var doomed = entities.ToList();
                doomed.ForEach(e => Rows.Remove(e));
                return doomed.AsQueryable();
            }

            public int SaveChanges() => 0;
            public IDbContextConnectionWrapper DbContextConnectionWrapper => throw new NotSupportedException();
            public DbSet<TEntity> Set<TEntity>() where TEntity : class => throw new NotSupportedException();
            public IDbEntityEntryWrapper WrappedEntry(object entity) => throw new NotSupportedException();
            public System.Data.Entity.Database Database => throw new NotSupportedException();

            public DateTimeOffset GetDateTimeOffsetUtcNow() => Now;
            public DateTime GetDateTimeUtcNow() => Now.UtcDateTime;
            public DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone) => throw new NotSupportedException();
            public long GetUnixTimeMilliseconds() => Now.ToUnixTimeMilliseconds();
        }

        private static readonly Username Jo = Username.From("Jo");

        private static (UserLoginAttemptContext<EFUserLoginAttempt> Context, Store Store) Create(int allowedFailures)
        {
            var store = new Store();
            var settings = new SystemSettingsStub { AllowedFailedLoginAttempts = allowedFailures };
            // The same Store fills the database, insert, delete and clock roles, and
            // Rows.AsQueryable() is a live view over the list, so attempts inserted later are seen
            // by later queries.
            return (new UserLoginAttemptContext<EFUserLoginAttempt>(store, settings, store, store, store.Rows.AsQueryable(), store), store);
        }

        [Fact]
        public void A_name_that_never_failed_may_sign_in()
        {
            var (context, _) = Create(5);

            Assert.IsType<LoginAttempt.Allowed>(context.TryLoginAttempt(Jo));
        }

        [Theory]
        [InlineData(3, 0)]
        [InlineData(4, 5)]
        [InlineData(5, 10)]
        [InlineData(6, 20)]
        [InlineData(7, 300)]
        public void Each_failure_waits_longer(int failures, int expectedDelaySeconds)
        {
            var (context, store) = Create(10);
            (DateTimeOffset next, int remaining) result = default;
            for (var i = 0; i < failures; i++)
            {
                result = context.FailLoginAttempt(Jo);
            }

            // Traced from the data: three failures give no wait, then 5, 10 and 20 seconds, and
            // the seventh jumps to 300; remaining counts down from 10, e.g. 10 - 7 = 3.
            Assert.Equal(store.Now.AddSeconds(expectedDelaySeconds), result.next);
            Assert.Equal(10 - failures, result.remaining);
        }

        [Fact]
        public void Reaching_the_limit_locks_the_name_out_for_a_day_until_reset()
        {
            var (context, store) = Create(3);
            // Five failures against a limit of three; the stored count stays at three rather than
            // five, as asserted below.
            for (var i = 0; i < 5; i++)
            {
                context.FailLoginAttempt(Jo);
            }

            store.Now = store.Now.AddHours(23);
            // The padded upper-case name resolves to the same username, so it hits Jo's single
            // row; 23 hours on, still inside a day, the name is refused with no attempts left.
            var denied = Assert.IsType<LoginAttempt.Denied>(context.TryLoginAttempt(Username.From(" JO ")));
            Assert.Equal(0, denied.RemainingLoginAttempts);
            Assert.Equal(3, store.Rows.Single().FailedLoginAttempts);

            context.ResetLoginAttempts(Jo);
            Assert.IsType<LoginAttempt.Allowed>(context.TryLoginAttempt(Jo));
        }

        [Fact]
        public void A_limit_of_zero_turns_throttling_off()
        {
            // Ten failures with a limit of zero still leave the name allowed one second later, so
            // no lock-out applies.
            var (context, store) = Create(0);
            for (var i = 0; i < 10; i++)
            {
                context.FailLoginAttempt(Jo);
            }

            store.Now = store.Now.AddSeconds(1);
            Assert.IsType<LoginAttempt.Allowed>(context.TryLoginAttempt(Jo));
        }

        [Fact]
        public void Clearing_expired_attempts_removes_only_those_a_day_old()
        {
            var (context, store) = Create(5);
            context.FailLoginAttempt(Jo);
            // Jo fails at the start and sam 12 hours later; after another 12 hours Jo's row is
            // exactly one day old and is cleared, while sam's, half a day old, stays.
            store.Now = store.Now.AddHours(12);
            context.FailLoginAttempt(Username.From("sam"));
            store.Now = store.Now.AddHours(12);

            context.ClearExpiredAttempts();

            Assert.Equal("sam", store.Rows.Single().Username);
        }
    }
}
