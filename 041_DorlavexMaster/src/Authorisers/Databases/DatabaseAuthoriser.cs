/*
 * Turns each named database check into an Action value and forwards it. Checks by ID go to the
 * single-database authoriser, and the read-all and manage-all-statements checks go to the
 * all-databases authoriser. Beyond the two injected authorisers it holds no state of its own.
 */
using System.Collections.Generic;
using Dorlavex.Identity;

namespace Dorlavex.Master.Authorisers.Databases
{
    internal class DatabaseAuthoriser : IDatabaseAuthoriser
    {
        private ISingleDatabaseAuthoriser SingleDBAuthoriser { get; }
        private IAllDatabasesAuthoriser AllDBAuthoriser { get; }

        public DatabaseAuthoriser(ISingleDatabaseAuthoriser singleDatabaseAuthoriser,
                                  IAllDatabasesAuthoriser allDatabaseAuthoriser)
        {
            SingleDBAuthoriser = singleDatabaseAuthoriser;
            AllDBAuthoriser = allDatabaseAuthoriser;
        }
        public void AuthoriseDesignByID(int databaseID)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.Design, databaseID);
        }

        /// <summary>
        /// The only method here that returns a bool rather than throwing NotAuthorisedException
        /// when access is denied.
        /// </summary>
        public bool CanDesignByID(int databaseID)
        {
            return SingleDBAuthoriser.CanDesign(databaseID);
        }

        /// <summary>
        /// The proposed owner list is passed through so the single-database authoriser can tell
        /// whether ownership is being changed.
        /// </summary>
        public void AuthoriseLegacySaveByID(int databaseID, IEnumerable<UserId> newOwnerIDs)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.LegacySave, databaseID, newOwnerIDs);
        }

        public void AuthoriseManageFinanceCustomStatementsByID(int databaseID)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.ManageFinanceCustomStatements, databaseID);
        }

        public void AuthoriseQueryByID(int databaseID)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.Query, databaseID);
        }

        public void AuthoriseReadAll()
        {
            AllDBAuthoriser.Authorise(AllDatabasesAuthoriser.Action.Read);
        }

        public void AuthoriseManageAllFinanceCustomStatements()
        {
            AllDBAuthoriser.Authorise(AllDatabasesAuthoriser.Action.ManageAllFinanceCustomStatements);
        }

        /// <summary>
        /// Maps to the ReadInfo action, which also accepts users listed against that database, not
        /// only database administrators.
        /// </summary>
        public void AuthoriseReadByID(int databaseID)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.ReadInfo, databaseID);
        }

        public void AuthoriseDeleteByID(int databaseID)
        {
            SingleDBAuthoriser.Authorise(SingleDatabaseAuthoriser.Action.Delete, databaseID);
        }
    }
}
