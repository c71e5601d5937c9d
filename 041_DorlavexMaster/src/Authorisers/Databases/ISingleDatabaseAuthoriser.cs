/*
 * Internal counterpart that folds per-database checks into one Authorise call, chosen by the
 * Action type imported from SingleDatabaseAuthoriser.
 */
using System.Collections.Generic;
using Dorlavex.Identity;
using static Dorlavex.Master.Authorisers.Databases.SingleDatabaseAuthoriser;

namespace Dorlavex.Master.Authorisers.Databases
{
    internal interface ISingleDatabaseAuthoriser
    {

        /// <summary>
        /// newOwnerIDs defaults to null, so callers with no owners to pass can omit it.
        /// </summary>
        void Authorise(Action action, int databaseID, IEnumerable<UserId> newOwnerIDs = null);

        bool CanDesign(int databaseID);
    }
}
