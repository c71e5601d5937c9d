/*
 * Holds the organisation, the requestor and an optional principal for one session, and builds from
 * them a display name for who acted. All three are set once in the constructor and are read-only
 * afterwards.
 */
using Dorlavex.Identity;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Dorlavex.Master.Attributes;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Security;
using Dorlavex.Master.Values;

namespace Dorlavex.Master.App
{
    public class SessionSummary : ISessionSummary
    {
        public IOrganisation Organisation { get; }
        public IAuthorisationRequestor AuthorisationRequestor { get; }
        public Principal? Principal { get; }

        public SessionSummary(IOrganisation organisation, IAuthorisationRequestor authorisationRequestor, Principal? principal)
        {
            Organisation = organisation;
            AuthorisationRequestor = authorisationRequestor;
            Principal = principal;
        }

        /// <summary>
        /// Shows who acted. When the built-in dorlavex account acts for a named principal, both are
        /// shown. For example, "dorlavex (jsmith)".
        /// </summary>
        public string Attribution
        {
            get
            {
                // The match against the built-in username is an exact, case-sensitive string
                // comparison. With no principal, or a principal whose Name is null, only the
                // requestor's username is returned.
                if (AuthorisationRequestor.Username == (string)Dorlavex.Master.Values.Username.Dorlavex && Principal?.Name is not null)
                {
                    return $"{AuthorisationRequestor.Username} ({Principal.Value.Name})";
                }

                return AuthorisationRequestor.Username;
            }
        }
    }
}
