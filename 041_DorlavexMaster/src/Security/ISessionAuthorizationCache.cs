using System;
using Dorlavex.Identity;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// Remembers which session tokens are open, and for which user, so that each request need not
    /// read the Session table. SessionContext keeps it in step with the table.
    /// </summary>
    public interface ISessionAuthorizationCache
    {
        void AddOrUpdate(Guid sessionID, UserId userID);

        void Remove(Guid sessionID);

        void RemoveForUser(UserId userID);

        void ClearAll();

        /// <summary>
        /// True when the token is cached, or when findSession finds it open (it is then cached).
        /// </summary>
        bool IsValid(Guid sessionID, Func<Guid, Session> findSession);
    }
}
