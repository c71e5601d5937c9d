/*
 * Builds an ISessionSummary for a given session ID by combining the current organisation and
 * requestor, both injected, with the principal found for that session.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Identity;
using Dorlavex.SharedModels;
using Shared.App.Session;
using ContextSessionContext = Dorlavex.Master.Contexts.ISessionContext;
using System;

namespace Dorlavex.Master.App
{
    public class SessionSummaryProvider : ISessionSummaryProvider
    {
        public SessionSummaryProvider(
            IOrganisationProvider organisationProvider,
            IAuthorisationRequestor authorisationRequestor,
            ContextSessionContext sessionContext)
        {
            OrganisationProvider = organisationProvider;
            AuthorisationRequestor = authorisationRequestor;
            SessionContext = sessionContext;
        }

        private IOrganisationProvider OrganisationProvider { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private ContextSessionContext SessionContext { get; }

        public ISessionSummary GetForSessionId(Guid sessionId)
        {
            // Only the principal depends on sessionId. When FindByID returns null the summary is
            // still built, with a null principal, so Attribution falls back to the plain username.
            return new SessionSummary(OrganisationProvider.Organisation, AuthorisationRequestor, SessionContext.FindByID(sessionId)?.Principal);
        }
    }
}
