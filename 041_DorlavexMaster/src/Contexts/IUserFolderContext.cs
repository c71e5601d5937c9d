/*
 * UserFolder create, read, update and delete, a per-user listing, and an existence check by folder
 * ID.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserFolderContext
    {
        void Create(UserFolder model);

        void Delete(int id);

        bool ExistsByFolderID(int folderId);

        UserFolder GetByID(int id);

        IEnumerable<UserFolder> GetAllForUser(int userID);

        void Update(UserFolder model);
    }
}
