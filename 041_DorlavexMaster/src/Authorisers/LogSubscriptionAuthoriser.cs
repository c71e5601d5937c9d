/*
 * Guards log administration: AuthoriseCanAdministerLogs throws NotAuthorisedException unless the
 * lazily resolved requestor holds Administration_Logs.
 */
using System;
using Dorlavex.SharedModels;
using Shared.Exceptions;

// ReSharper disable SuggestBaseTypeForParameter

namespace Dorlavex.Master.Authorisers
{
    internal class LogSubscriptionAuthoriser : BaseAuthoriser, ILogSubscriptionAuthoriser
    {
        public LogSubscriptionAuthoriser(Lazy<IAuthorisationRequestor> lazyApplicationUser) : base(lazyApplicationUser)
        {
        }

        /// <summary>
        /// Has no return value; a caller should proceed only if this does not throw.
        /// </summary>
        public void AuthoriseCanAdministerLogs()
        {
            if (!ApplicationUser.IsAuthorised("Administration_Logs"))
                throw new NotAuthorisedException();
        }
    }
}
