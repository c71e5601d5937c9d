/*
 * Stores and reads folder records through the shared master entity set, and the base entity
 * context turns entities into models. Reads either scan every folder or start from a related
 * record and follow its folder collection. That record can be a user's folder links, a dashboard
 * or a favourite. Create checks the model before saving, including that no other folder uses its
 * name, and copies the new ID back onto the model. Copying one user's folder links to another adds
 * rows to the entity set without saving them here.
 */
using System.Linq;
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Validation;
using Shared.Exceptions;
using Shared.ContextHelpers;
using Dorlavex.Identity;

namespace Dorlavex.Master.Contexts
{
    internal class FolderContext : EntityContext<Models.Folder, Entities.Folder>, IInternalFolderContext
    {
        internal FolderContext
        (
            IMasterEntities masterEntities,
            IAuthorisationRequestor applicationUser, 
            IInternalFavouriteContext favouriteContext, 
            IInternalDashboardContext dashboards,
            IUnauthenticatedUserContext users
        )
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
            ApplicationUser = applicationUser;
            Favourites = favouriteContext;
            Dashboards = dashboards;
            Users = users;
        }

        private IMasterEntities MasterEntities { get; }
        private IAuthorisationRequestor ApplicationUser { get; }
        private IInternalFavouriteContext Favourites { get; }
        private IInternalDashboardContext Dashboards { get; }
        private IUnauthenticatedUserContext Users { get; }

        public void Create(Models.Folder model)
        {
            // Validation runs before any entity is built. An invalid model, or one whose name is
            // already taken, throws NotValidException and nothing is added or saved.
            Validate(model);
            var entity = new Entities.Folder();
            MapModelToEntity(model, entity);
            MasterEntities.Folders.Add(entity);
            MasterEntities.SaveChanges();

            // The ID only exists once SaveChanges has inserted the row, so it is copied back here
            // for the caller.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            MasterEntities.Folders.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public IEnumerable<Models.Folder> GetAll()
        {
            return CreateModelsFromEntities(MasterEntities.Folders);
        }

        public IEnumerable<Models.Folder> GetAllPostableForUser(UserId userId)
        {
            // These are the IDs of the folders the user is linked to. A user with no folder links
            // gives an empty list, so no folders match below.
            var userFoldersIds = Users
                .GetEntityById(userId)
                .UserFolders
                .Select(uf => uf.FolderID);

            var postableFoldersUserHasAccessTo = MasterEntities
                .Folders
                .Where(f => f.CanAcceptPost != null && f.CanAcceptPost.Value && userFoldersIds.Contains(f.ID));

            return CreateModelsFromEntities(postableFoldersUserHasAccessTo);
        }

        public IEnumerable<Models.Folder> GetAllForDashboard(int dashboardID)
        {
            var entities = Dashboards.GetEntityByID(dashboardID).Folders;
            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<Models.Folder> GetAllForDashboards()
        {
            var entities = MasterEntities.Folders
                .Where(f => f.Dashboards.Count > 0);

            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<Models.Folder> GetAllForFavourite(int favouriteID)
        {
            var entities = Favourites.GetEntityByID(favouriteID).Folders;
            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<Models.Folder> GetAllForFavourites()
        {
            var entities = MasterEntities.Folders
                .Where(f => f.Favourites.Count > 0);

            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<Models.Folder> GetAllForUser(UserId userID)
        {
            var folders = Users.GetEntityById(userID)
                .UserFolders.Select(uf => uf.Folder);

            return CreateModelsFromEntities(folders);
        }

        public Models.Folder GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Models.Folder GetByName(string folderName)
        {
            // Single throws if no folder has this name or if more than one does. Validate keeps
            // names unique for folders saved through Create.
            var entity = MasterEntities.Folders.Single(f => f.Name == folderName);
            return CreateModelFromEntity(entity);
        }

        public void CloneForUser(UserId fromUserID, UserId toUserID)
        {
            // For each link the source user has, this adds a link for the target user with the
            // same folder and Sequence. No SaveChanges is called here, so the new rows persist
            // with the next save made on these entities.
            foreach(var userFolder in Users.GetEntityById(fromUserID).UserFolders)
            {
                var newUserFolder = new Entities.UserFolder { UserID = toUserID.Value, FolderID = userFolder.FolderID, Sequence = userFolder.Sequence };
                MasterEntities.UserFolders.Add(newUserFolder);
            }
        }

        private void Validate(Models.Folder model)
        {
            var messages = ValidateModel(model);

            // The model's own ID is excluded from the name check. For example, a model with ID 5
            // named Sales clashes only if a folder other than 5 is named Sales, and then Name gets
            // NOT_UNIQUE.
            if (MasterEntities.Folders.Any(f => f.ID != model.ID && f.Name == model.Name))
            {
                messages.Add(new Message("Name", "NOT_UNIQUE"));
            }

            if (messages.Any())
            {
                // Messages from the base rules and from the name check go into one report keyed by
                // the model's ID.
                throw new NotValidException(new Report("Folder", model.ID.ToString(), messages));
            }
        }
    }
}
