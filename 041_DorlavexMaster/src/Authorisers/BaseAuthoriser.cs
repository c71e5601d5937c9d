/*
 * Base for authorisers that need the current requestor. The Lazy defers creating the requestor
 * until a derived class first reads ApplicationUser, and then reuses that instance.
 */
using System;
using Dorlavex.SharedModels;
using Shared.Logging;

namespace Dorlavex.Master.Authorisers
{
    internal class BaseAuthoriser
    {
        public BaseAuthoriser(Lazy<IAuthorisationRequestor> lazyApplicationUser)
        {
            LazyApplicationUser = lazyApplicationUser;
        }

        private Lazy<IAuthorisationRequestor> LazyApplicationUser { get; }

        protected IAuthorisationRequestor ApplicationUser => LazyApplicationUser.Value;
    }
}
