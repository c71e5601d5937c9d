/*
 * Records a username's failed login count and the time of its last attempt.
 */
using System;

namespace Dorlavex.Models.Master
{
    public class UserLoginAttempt
    {
        public string Username { get; set; }
        public DateTimeOffset LastAttemptTime { get; set; }
        public int FailedLoginAttempts { get; set; }
    }
}
