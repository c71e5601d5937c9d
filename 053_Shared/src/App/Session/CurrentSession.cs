using System;

namespace Shared.App.Session
{
    /// <summary>
    /// The session a request or job runs as: its subdomain and user come from the providers when read.
    /// </summary>
    public class CurrentSession : ICurrentSession
    {
        public CurrentSession(ISubdomainProvider subdomainProvider, IUsernameProvider usernameProvider, Guid sessionId)
        {
            SubdomainProvider = subdomainProvider;
            UsernameProvider = usernameProvider;
            SessionID = sessionId.ToString();
        }

        /// <summary>
        /// A session with a new session ID (the constructor the container uses).
        /// </summary>
        public CurrentSession(ISubdomainProvider subdomainProvider, IUsernameProvider usernameProvider)
            : this(subdomainProvider, usernameProvider, Guid.NewGuid())
        {
        }

        /// <summary>
        /// A session for background work, acting as the given user in the given subdomain, with a new session ID.
        /// </summary>
        public static CurrentSession CreateExplicit(string username, string subdomain, IIsCloudy isCloudy)
        {
            return new CurrentSession(new ExplicitSubdomainProvider(subdomain, isCloudy), new ExplicitUsernameProvider(username), Guid.NewGuid());
        }

        private ISubdomainProvider SubdomainProvider { get; }
        private IUsernameProvider UsernameProvider { get; }

        public string Subdomain => SubdomainProvider.Subdomain?.Value;
        public string Username => UsernameProvider.Username;
        public string SessionID { get; }
    }
}
