/*
 * Session lifecycle: start a session for a user with an optional Principal, look sessions up by
 * Guid, end one session, all sessions, or all of a user's sessions except one, and delete a user's
 * sessions. It also exposes the session authorization cache.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Master.Security;
using Shared.Security;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISessionContext
    {
        Session GetByID(Guid id);

        Session FindByID(Guid id);

        int DeleteAllForUser(int userID);

        void End(Guid id);

        void EndAllSessions();

        void EndAllForUserExceptSpecified(int userID, Guid sessionToKeepOpen);

        int EndAllForUsers(IEnumerable<IUserModel> users);

        /// <summary>
        /// The principal argument defaults to null.
        /// </summary>
        Session StartDorlavexSession(Guid sessionID, int userID, Principal? principal = null);

        ISessionAuthorizationCache SessionAuthorizationCache { get; }
    }
}
