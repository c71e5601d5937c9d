/*
 * Gate for statement reads: Authorise returns when the requestor grants
 * FinancialStatements_ManageCustomStatements and throws NotAuthorisedException otherwise, so
 * callers invoke it before reading and let the exception propagate.
 */
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.FS.Handlers
{
    internal class StatementsReadActionAuthoriser
    {
        public StatementsReadActionAuthoriser(IAuthorisationRequestor authorisationRequestor)
        {
            AuthorisationRequestor = authorisationRequestor;
        }

        private IAuthorisationRequestor AuthorisationRequestor { get; }

        public void Authorise()
        {
            if (AuthorisationRequestor.IsAuthorised("FinancialStatements_ManageCustomStatements"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }
    }
}
