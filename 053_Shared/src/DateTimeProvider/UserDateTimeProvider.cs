using System;

namespace Shared.DateTimeProvider
{
    /// <summary>
    /// "Now" as the wall-clock time in a user's time zone (UTC when the user has none).
    /// </summary>
    public class UserDateTimeProvider : ICurrentDateTimeProvider
    {
        public UserDateTimeProvider(IHasTimeZoneInfo user, IDateTimeProvider dateTimeProvider)
        {
            User = user;
            DateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
        }

        private IHasTimeZoneInfo User { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public DateTime DateTimeNow => DateTimeProvider.GetDateTimeNowAtTimezone(User?.TimeZoneInfo ?? TimeZoneInfo.Utc);
    }
}
