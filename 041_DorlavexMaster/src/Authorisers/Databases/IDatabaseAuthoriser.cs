/*
 * Public per-database authorisation contract: void Authorise methods for design, query, read,
 * delete and finance custom statements, plus a boolean design probe.
 */
using System.Collections.Generic;
using Dorlavex.Identity;

namespace Dorlavex.Master.Authorisers.Databases
{
    public interface IDatabaseAuthoriser
    {
        void AuthoriseDesignByID(int databaseID);

        /// <summary>
        /// Returns a bool, unlike its void siblings, so callers can branch on design rights without
        /// a separate authorise call.
        /// </summary>
        bool CanDesignByID(int databaseID);

        void AuthoriseQueryByID(int databaseID);

        void AuthoriseReadAll();

        void AuthoriseReadByID(int databaseID);

        void AuthoriseDeleteByID(int databaseID);

        void AuthoriseManageFinanceCustomStatementsByID(int databaseID);

        void AuthoriseManageAllFinanceCustomStatements();

        /// <summary>
        /// Also takes the owner IDs being saved alongside the database ID.
        /// </summary>
        void AuthoriseLegacySaveByID(int databaseID, IEnumerable<UserId> ownerIDs);

    }
}
