/*
 * Authorises actions that span all databases rather than one. Each Action value maps to one
 * profile permission checked on the requestor. A missing permission raises NotAuthorisedException
 * instead of returning a result.
 */
using System;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Authorisers.Databases
{
    internal class AllDatabasesAuthoriser : BaseAuthoriser, IAllDatabasesAuthoriser
    {
        public enum Action
        {
            Read,
            ManageAllFinanceCustomStatements
        }

        public AllDatabasesAuthoriser(Lazy<IAuthorisationRequestor> lazyApplicationUser) : base(lazyApplicationUser)
        {
        }

        public void Authorise(Action action)
        {
            switch (action)
            {
                case Action.Read:
                    AuthoriseRead();
                    break;
                case Action.ManageAllFinanceCustomStatements:
                    AuthoriseManageAllFinanceCustomStatements();
                    break;
                default:
                    // Reached only for values outside the enum, such as an integer cast to Action.
                    throw new ArgumentException("Unknown action type", nameof(action));
            }
        }

        /// <summary>
        /// Reading all databases needs Administration_Databases. Unlike the single-database read,
        /// per-database access rows do not count here.
        /// </summary>
        private void AuthoriseRead()
        {
            if (UserCanAdministerDatabases())
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Needs FinancialStatements_ManageCustomStatements alone, with no per-database access
        /// check.
        /// </summary>
        private void AuthoriseManageAllFinanceCustomStatements()
        {
            if (UserCanManageAllFinanceCustomStatements())
                return;

            throw new NotAuthorisedException();
        }

        private bool UserCanAdministerDatabases()
        {
            return ApplicationUser.IsAuthorised("Administration_Databases");
        }

        private bool UserCanManageAllFinanceCustomStatements()
        {
            return ApplicationUser.IsAuthorised("FinancialStatements_ManageCustomStatements");
        }
    }
}
