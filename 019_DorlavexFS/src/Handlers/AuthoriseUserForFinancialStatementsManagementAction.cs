/*
 * Specialises AuthoriseUserForSingleProfileSettingDecorator for any command type by fixing its
 * profile setting name to "FinancialStatements_ManageCustomStatements", passing the wrapped
 * handler and the authorisation requestor to the base unchanged.
 */
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    class AuthoriseUserForFinancialStatementsManagementAction<TCommand> : AuthoriseUserForSingleProfileSettingDecorator<TCommand>
    {
        public AuthoriseUserForFinancialStatementsManagementAction(
            ICommandHandler<TCommand> decorated,
            IAuthorisationRequestor authorisationRequestor)
            : base(decorated, authorisationRequestor, "FinancialStatements_ManageCustomStatements")
        {
        }
    }
}
