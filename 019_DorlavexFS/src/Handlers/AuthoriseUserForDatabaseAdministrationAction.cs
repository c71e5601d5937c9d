/*
 * Specialises AuthoriseUserForSingleProfileSettingDecorator for any command type by fixing its
 * profile setting name to "Administration_Databases", passing the wrapped handler and the
 * authorisation requestor to the base unchanged.
 */
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    class AuthoriseUserForDatabaseAdministrationAction<TCommand> : AuthoriseUserForSingleProfileSettingDecorator<TCommand>
    {
        public AuthoriseUserForDatabaseAdministrationAction(
            ICommandHandler<TCommand> decorated,
            IAuthorisationRequestor authorisationRequestor)
            : base(decorated, authorisationRequestor, "Administration_Databases")
        {
        }
    }
}
