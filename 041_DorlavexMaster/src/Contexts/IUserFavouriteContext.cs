/*
 * Create, read, update and delete for UserFavourite records, plus a per-favourite listing that can
 * include user data.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserFavouriteContext
    {
        void Create(UserFavourite model);

        void Delete(int id);

        UserFavourite GetByID(int id);

        IEnumerable<UserFavourite> GetAllForFavourite(int favouriteID, bool includeUser = false);

        void Update(UserFavourite model);
    }
}
