/*
 * Stores the links between users and folders without validation. Create and Update map the model
 * and save at once, and Delete and GetByID use the inherited lookup by ID. The read methods filter
 * by user or test whether a folder has any link.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using UserFolder = Dorlavex.Master.Models.UserFolder;

namespace Dorlavex.Master.Contexts
{
    public class UserFolderContext : EntityContext<UserFolder, Entities.UserFolder>, IUserFolderContext

    {
        public UserFolderContext(IMasterEntities masterEntities) : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public void Create(UserFolder model)
        {
            var userFolder = new Entities.UserFolder();

            MapModelToEntity(model, userFolder);

            MasterEntities.UserFolders.Add(userFolder);
            MasterEntities.SaveChanges();
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.UserFolders.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public UserFolder GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public bool ExistsByFolderID(int folderId)
        {
            // Checks the folder across all users, not for one user.
            return MasterEntities.UserFolders.Any(uf => uf.FolderID == folderId);
        }

        public IEnumerable<UserFolder> GetAllForUser(int userID)
        {
            var query = MasterEntities.UserFolders.Where(userFolder => userFolder.UserID == userID);

            return CreateModelsFromEntities(query);
        }

        public void Update(UserFolder model)
        {
            // Rows are matched by the user and folder pair; First throws InvalidOperationException
            // if that pair has no row.
            var userFolder = MasterEntities.UserFolders.First(uf => uf.UserID == model.UserID && uf.FolderID == model.FolderID);

            MapModelToEntity(model, userFolder);
            MasterEntities.SaveChanges();
        }
    }
}
