/*
 * Finds the principal of the current ASP.NET session. It parses the session ID as a Guid and looks
 * it up in the session context, returning null when no stored session exists.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using System;
using System.Web;
using Dorlavex.Master.Security;

namespace Dorlavex.Controllers.API
{
    public class SessionPrincipalProvider: ISessionPrincipalProvider
    {
        public SessionPrincipalProvider(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        private ISessionContext SessionContext { get; }

        public Principal? FindSessionPrincipal()
        {
            var sessionID = Guid.Parse(HttpContext.Current.Session.SessionID);

            var session = SessionContext.FindByID(sessionID);

            return session?.Principal;
        }
    }
}
