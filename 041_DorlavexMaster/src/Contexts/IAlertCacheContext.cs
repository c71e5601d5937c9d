/*
 * Create, read, update and delete for AlertCache records, by ID or by a user and favourite pair.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IAlertCacheContext
    {
        void Create(AlertCache model);

        void Delete(int id);

        AlertCache FindByUserFavourite(int userID, int favoriteID);

        AlertCache GetByID(int id);

        /// <summary>
        /// A single update-or-create call for callers that do not know whether the record already
        /// exists.
        /// </summary>
        void TryUpdateElseCreate(AlertCache model);

        void Update(AlertCache model);
    }
}
