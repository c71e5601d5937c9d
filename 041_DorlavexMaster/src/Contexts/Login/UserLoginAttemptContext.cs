/*
 * Throttles logins per username by keeping one failed-attempt record per name, holding a count and
 * the last failure time. FailLoginAttempt creates or increments the record and saves it.
 * TryLoginAttempt compares the current time with the last failure plus a delay chosen from the
 * count. ResetLoginAttempts deletes the record, and ClearExpiredAttempts removes records whose
 * last failure is a day old. Both the delays and the lockout threshold depend on the
 * AllowedFailedLoginAttempts setting.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Shared.DateTimeProvider;
using Shared.EF.Context;

namespace Dorlavex.Master.Contexts.Login
{
    public class UserLoginAttemptContext<TEntity> : IUserLoginAttemptContext where TEntity : class, Models.IUserLoginAttempt, new()
    {
        public UserLoginAttemptContext(IDbContext dbContext, ISystemSettingRepository systemSettings, IInsert<TEntity> insert, IDelete<TEntity> delete, IQueryable<TEntity> userLoginQuery, IDateTimeProvider dateTimeProvider)
        {
            DbContext = dbContext;
            Insert = insert;
            Delete = delete;
            UserLoginQuery = userLoginQuery;
            SystemSettings = systemSettings;
            DateTimeProvider = dateTimeProvider;
        }

        private IDbContext DbContext { get; }
        private IInsert<TEntity> Insert { get; }

        private IDelete<TEntity> Delete { get; }

        private IQueryable<TEntity> UserLoginQuery { get; }

        private ISystemSettingRepository SystemSettings { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public void ResetLoginAttempts(Username username)
        {
            var existingEntity = FindByUsername(username);
            if (existingEntity != null)
            {
                Delete.Delete(existingEntity);
                DbContext.SaveChanges();
            }
        }

        public void ClearExpiredAttempts()
        {
            // Records whose last failure is at least 24 hours old are deleted. The longest delay
            // is also 24 hours, so a removed record could no longer deny a login.
            var cutoff = DateTimeProvider.GetDateTimeOffsetUtcNow() - TimeSpan.FromHours(24);
            Delete.Delete(UserLoginQuery.Where(u => cutoff >= u.LastAttemptTime));
            DbContext.SaveChanges();
        }

        public LoginAttempt TryLoginAttempt(Username username)
        {
            var existing = FindByUsername(username);
            if (existing == null)
            {
                return new LoginAttempt.Allowed();
            }

            // If the last attempt plus the cool down period is in the past, we can attempt to login again
            var nextAllowedAttemptTime = GetNextAllowedAttemptTime(existing.LastAttemptTime, existing.FailedLoginAttempts);
            var remainingLoginAttempts = GetRemainingLoginAttempts(existing.FailedLoginAttempts);

            // The current time must be strictly later than the allowed time. When the delay is
            // zero, the allowed time equals the last failure, so any later moment passes.
            if (DateTimeProvider.GetDateTimeOffsetUtcNow() > nextAllowedAttemptTime)
            {
                return new LoginAttempt.Allowed();
            }

            // Denied carries the retry time, the last failure and the attempts left. For example,
            // with the limit at 5 and 4 failures, the retry is 5 seconds after the last failure
            // with 1 attempt left.
            return new LoginAttempt.Denied(nextAllowedAttemptTime, existing.LastAttemptTime, remainingLoginAttempts);
        }

        public (DateTimeOffset nextAllowedAttemptTime, int remainingLoginAttempts) FailLoginAttempt(Username username)
        {
            var existingEntity = FindByUsername(username);
            if (existingEntity == null)
            {
                // A first failure inserts a record with a count of 1 and saves it immediately.
                existingEntity = Instantiate(username);
            }
            else
            {
                Increment(existingEntity);
            }

            var nextAllowedAttemptTime = GetNextAllowedAttemptTime(existingEntity.LastAttemptTime, existingEntity.FailedLoginAttempts);
            var remainingLoginAttempts = GetRemainingLoginAttempts(existingEntity.FailedLoginAttempts);

            return (nextAllowedAttemptTime, remainingLoginAttempts);
        }

        private TEntity FindByUsername(Username username)
        {
            return UserLoginQuery.FirstOrDefault(x => x.Username == username.Value);
        }

        private TEntity Instantiate(Username username)
        {
            var failedLoginAttemptEntity = new TEntity
            {
                Username = username.Value,
                LastAttemptTime = DateTimeProvider.GetDateTimeOffsetUtcNow(),
                FailedLoginAttempts = 1,
            };

            Insert.Insert(failedLoginAttemptEntity);
            DbContext.SaveChanges();

            return failedLoginAttemptEntity;
        }

        private void Increment(TEntity existingEntity)
        {
            existingEntity.LastAttemptTime = DateTimeProvider.GetDateTimeOffsetUtcNow();
            // The count stops at the limit: with a limit of 5 it never exceeds 5, so remaining
            // attempts bottom out at 0. With a limit of 0 or less, the count keeps its current
            // value.
            if (existingEntity.FailedLoginAttempts < SystemSettings.AllowedFailedLoginAttempts)
            {
                existingEntity.FailedLoginAttempts++;
            }

            // Only the time and the count change here; SaveChanges is what writes them back.
            DbContext.SaveChanges();
        }

        private DateTimeOffset GetNextAllowedAttemptTime(DateTimeOffset lastAttemptTime, int attemptNumber)
        {
            var delayForAttempt = GetDelayForAttempt(attemptNumber);

            var nextAllowedAttemptTime = lastAttemptTime.Add(delayForAttempt);

            return nextAllowedAttemptTime;
        }

        /// <summary>
        /// With a limit of 10, counts 1 to 3 wait nothing, 4 waits 5 seconds, 5 waits 10, 6 waits
        /// 20, 7 to 9 wait 5 minutes, and 10 or more waits 24 hours. The five-minute tier is
        /// reachable only when the limit is above 7.
        /// </summary>
        private TimeSpan GetDelayForAttempt(int attemptNumber)
        {
            /*
             * preventing attempts are configured in settings, if the value is 0 then this feature is toggled off
             */
            if (SystemSettings.AllowedFailedLoginAttempts <= 0)
            {
                return TimeSpan.Zero;
            }

            /*
             * If the attempt number is greater than the failed attempts cause a lockout, then 
             * set the delay to potentially long time to ensure that the client gets the lockout message
             */
            if (attemptNumber >= SystemSettings.AllowedFailedLoginAttempts)
            {
                return TimeSpan.FromHours(24);
            }

            /*
             * return a delay based on the attempt number
             * duplicate cases are to prevent 'hard to read' switches
             */
            return attemptNumber switch
            {
                1 or 2 or 3 => TimeSpan.Zero,
                4 => TimeSpan.FromSeconds(5),
                5 => TimeSpan.FromSeconds(10),
                6 => TimeSpan.FromSeconds(20),
                _ => TimeSpan.FromMinutes(5),
            };
        }

        private int GetRemainingLoginAttempts(int failedLoginAttempts)
        {
            var allowedFailedLoginAttempts = SystemSettings.AllowedFailedLoginAttempts;

            // The result goes negative only when the limit is below the stored count, e.g. a limit
            // of 0 with a count of 1 gives -1, which is clamped to 0 below.
            var remainingLoginAttempts = allowedFailedLoginAttempts - failedLoginAttempts;

            if (remainingLoginAttempts < 0)
            {
                return 0;
            }

            return remainingLoginAttempts;
        }
    }
}
