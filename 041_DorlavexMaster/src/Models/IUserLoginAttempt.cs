/*
 * Holds a username's failed login count and the time of the last attempt, with its offset.
 */
using System;
using Dorlavex.Master.Models.Users;

namespace Dorlavex.Master.Models
{
    public interface IUserLoginAttempt
    {
        string Username { get; set; }
        DateTimeOffset LastAttemptTime { get; set; }
        int FailedLoginAttempts { get; set; }
    }
}
