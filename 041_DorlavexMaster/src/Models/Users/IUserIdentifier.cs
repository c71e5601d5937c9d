/*
 * Identifies a user by GUID and username, and marks whether sign-in uses SSO.
 */
using System;
using Shared.Models;

namespace Dorlavex.Master.Models.Users
{
    public interface IUserIdentifier : IIdentifiable
    {
        Guid GlobalID { get; set; }
        string Username { get; set; }
        bool IsSSOAuthenticated { get; set; }
    }
}
