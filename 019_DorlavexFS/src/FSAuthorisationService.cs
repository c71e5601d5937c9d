/*
 * Authorises read actions on statements, creating the read authoriser, and with it the requestor's
 * value, only on the first call and reusing that authoriser afterwards.
 */
using System;
using System.Security.Principal;
using Dorlavex.FS.Handlers;
using Dorlavex.SharedModels;

namespace Dorlavex.FS
{
    public class FSAuthorisationService
    {
        public FSAuthorisationService(Lazy<IAuthorisationRequestor> authorisationRequestor)
        {
            // A null lazy wrapper is rejected at construction, so later calls can read Value
            // without a null check.
            LazyAuthorisationRequestor = authorisationRequestor ?? throw new ArgumentNullException(nameof(authorisationRequestor));
            LazyAuthoriseUserForFinancialStatementsGetAction = new Lazy<StatementsReadActionAuthoriser>(() => new StatementsReadActionAuthoriser(LazyAuthorisationRequestor.Value));
        }

        private Lazy<IAuthorisationRequestor> LazyAuthorisationRequestor { get; }
        private Lazy<StatementsReadActionAuthoriser> LazyAuthoriseUserForFinancialStatementsGetAction { get; }

        public void AuthoriseReadAction()
        {
            LazyAuthoriseUserForFinancialStatementsGetAction.Value.Authorise();
        }
    }
}
