/*
 * Adapts one fixed IAuthorisationUser into an IUserProvider, returning that same object as both
 * the authorisation user and the user identifier.
 */
using Dorlavex.Master.Models.Users;

namespace Dorlavex.Master.Entities
{
    public class ExplicitUserProvider : IUserProvider
    {
        public ExplicitUserProvider(IAuthorisationUser authorisationUser)
        {
            User = authorisationUser;
        }

        IAuthorisationUser User { get; }
        public IAuthorisationUser AuthorisationUser => User;
        public IUserIdentifier UserIdentifier => User;
    }
}
