/*
 * Tests clocks, user time zones, date ranges, version 7 GUIDs and the MD5 helpers.
 * FixedDateTimeProvider holds a settable Now, so a test can move time by a known step between
 * calls. Its timezone method turns that instant into the zone's wall-clock time. The standard
 * provider and the offset clock read the real clock, so their checks either allow a two-second
 * window or look only at the offset. The MD5 test writes a temp file and a side file next to it,
 * and removes both.
 */
using System;
using Shared.DateTimeProvider;
using Shared.GuidProvider;
using Shared.Hashing;
using Shared.Time;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class TimeAndGuidTests
    {
        private class FixedDateTimeProvider : IDateTimeProvider
        {
            public FixedDateTimeProvider(DateTimeOffset now) { Now = now; }
            public DateTimeOffset Now { get; set; }
            public DateTime GetDateTimeUtcNow() => Now.UtcDateTime;
            public DateTimeOffset GetDateTimeOffsetUtcNow() => Now;
            public DateTime GetDateTimeNowAtTimezone(TimeZoneInfo timeZone) => TimeZoneInfo.ConvertTime(Now, timeZone).DateTime;
            public long GetUnixTimeMilliseconds() => Now.ToUnixTimeMilliseconds();
        }

        [Fact]
        public void Standard_provider_gives_wall_clock_time_in_a_zone()
        {
            // The custom zone is fixed at +10 with no daylight rules, so the expected local time
            // is simply UTC plus ten hours.
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus10", TimeSpan.FromHours(10), "Plus10", "Plus10");
            // The window runs from a second before the call to a second after it, which brackets
            // the real clock reading.
            var before = DateTime.UtcNow.AddHours(10).AddSeconds(-1);

            var local = StandardDateTimeProvider.INSTANCE.GetDateTimeNowAtTimezone(zone);

            Assert.InRange(local, before, DateTime.UtcNow.AddHours(10).AddSeconds(1));
        }

        private class ZoneUser : IHasTimeZoneInfo
        {
            public TimeZoneInfo TimeZoneInfo { get; set; }
        }

        [Fact]
        public void User_now_is_in_the_users_time_zone()
        {
            var time = new FixedDateTimeProvider(new DateTimeOffset(2024, 5, 1, 22, 30, 0, TimeSpan.Zero));
            var zone = TimeZoneInfo.CreateCustomTimeZone("Plus10", TimeSpan.FromHours(10), "Plus10", "Plus10");

            // 22:30 UTC plus ten hours crosses midnight, so the expected value is 08:30 on the
            // next day.
            Assert.Equal(new DateTime(2024, 5, 2, 8, 30, 0), new UserDateTimeProvider(new ZoneUser { TimeZoneInfo = zone }, time).DateTimeNow);
        }

        [Fact]
        public void Offset_clock_reports_local_time_at_its_offset()
        {
            var clock = new OffsetSystemClock(TimeSpan.FromHours(-5));
            Assert.Equal(TimeSpan.FromHours(-5), clock.LocalNow.Offset);
        }

        [Fact]
        public void Date_range_rejects_an_end_before_its_start()
        {
            // Building two ranges with the same bounds and expecting them equal shows that
            // DateRange compares by value.
            Assert.Throws<ArgumentException>(() => new DateRange(new DateTime(2024, 2, 1), new DateTime(2024, 1, 1)));
            Assert.Equal(new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)), new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)));
        }

        [Fact]
        public void V7_guids_carry_the_time_and_sort_by_it()
        {
            var time = new FixedDateTimeProvider(new DateTimeOffset(2024, 5, 1, 12, 0, 0, TimeSpan.Zero));
            var provider = new GuidProvider(time);

            var first = provider.NewV7Guid();
            // Moving the clock by one millisecond makes the second GUID's timestamp strictly
            // larger, and the ordinal comparison below depends on that.
            time.Now = time.Now.AddMilliseconds(1);
            var second = provider.NewV7Guid();

            var text = first.ToString("N");
            // The first 12 hex digits hold the 48-bit Unix millisecond time of the first call, so
            // the clock is stepped back by one millisecond to recover it. Hex digit 12 is the
            // version, 7, and digit 16 is the variant, one of 8 to b.
            Assert.Equal(time.Now.AddMilliseconds(-1).ToUnixTimeMilliseconds().ToString("x12"), text.Substring(0, 12));
            Assert.Equal('7', text[12]);
            Assert.Contains(text[16], "89ab");
            Assert.True(string.CompareOrdinal(first.ToString("N"), second.ToString("N")) < 0);
        }

        [Fact]
        public void Md5_of_bytes_and_side_file()
        {
            // This hex string is the MD5 digest of the ASCII bytes of abc. File.WriteAllText
            // writes the same three bytes with no BOM, so the file checks expect the same digest.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Utilities.CalcMd5FromByteArray(System.Text.Encoding.ASCII.GetBytes("abc")));

            var path = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(path, "abc");
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Utilities.WriteMd5File(path));
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Utilities.GetMd5(path, true));
                MD5Utilities.DeleteMD5File(path);
                Assert.False(System.IO.File.Exists(MD5Utilities.GetMd5FilePath(path)));
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
