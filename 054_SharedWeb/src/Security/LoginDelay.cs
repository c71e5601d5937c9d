/*
 * Maps a count of failed login attempts to a wait time from a fixed table, with a 24-hour maximum.
 */
using System;

namespace Shared.Web.Security
{
    public class LoginDelay
    {
        //Delays for number of attempts (starts at 0)
        private static TimeSpan[] Delays = new TimeSpan[]
           {
            TimeSpan.Zero,TimeSpan.Zero,TimeSpan.Zero,TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(20), TimeSpan.FromMinutes(5)
           };

        public static TimeSpan GetMaxDelay()
        {
            return TimeSpan.FromHours(24);
        }

        //Attempt number starts at 0
        public static TimeSpan GetDelayForAttempt(int attemptNumber)
        {
            // Attempts 0 and 1 both give zero. Attempt 4 gives index 3, or 5 seconds. Attempt 7
            // gives index 6, or 5 minutes. Attempt 8 or more gives 24 hours.
            var index = attemptNumber - 1;
            if (index < 0)
                return Delays[0];

            if (index >= Delays.Length)
                return GetMaxDelay();

            return Delays[index];
        }
    }
}
