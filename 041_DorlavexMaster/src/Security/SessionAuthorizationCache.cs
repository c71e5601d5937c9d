using System;
using System.Collections.Concurrent;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// One cache per organisation for the life of the process, so tenants never share tokens.
    /// </summary>
    public class SessionAuthorizationCache : ISessionAuthorizationCache
    {
        private static readonly ConcurrentDictionary<Guid, SessionAuthorizationCache> CachesByOrganisation = new();

        private readonly ConcurrentDictionary<Guid, UserId> usersBySession = new();

        public static SessionAuthorizationCache GetForOrg(OrganisationID organisationID) =>
            CachesByOrganisation.GetOrAdd(organisationID.Value, _ => new SessionAuthorizationCache());

        public void AddOrUpdate(Guid sessionID, UserId userID) => usersBySession[sessionID] = userID;

        public void Remove(Guid sessionID) => usersBySession.TryRemove(sessionID, out _);

        public void RemoveForUser(UserId userID)
        {
            foreach (var entry in usersBySession.Where(entry => entry.Value == userID).ToList())
            {
                usersBySession.TryRemove(entry.Key, out _);
            }
        }

        public void ClearAll() => usersBySession.Clear();

        public bool IsValid(Guid sessionID, Func<Guid, Session> findSession)
        {
            if (usersBySession.ContainsKey(sessionID))
            {
                return true;
            }

            // Not cached (new process, or ended): the stored session decides. An end time in the
            // future still counts as open.
            var session = findSession(sessionID);
            if (session is null || (session.End.HasValue && session.End.Value <= DateTime.UtcNow))
            {
                return false;
            }

            AddOrUpdate(sessionID, UserId.From(session.UserID));
            return true;
        }
    }
}
