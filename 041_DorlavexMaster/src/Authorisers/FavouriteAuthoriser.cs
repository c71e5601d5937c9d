/*
 * Authorises the current requestor's actions on favourites. Each method either returns or throws,
 * mostly NotAuthorisedException. Most grant everything to holders of Administration_Favourites,
 * then fall back to ownership, ManageFavourites or a narrower permission. SetExternalID also
 * consults a system setting, and Read consults the user-folder context.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Authorisers
{
    internal class FavouriteAuthoriser : IFavouriteAuthoriser
    {
        private IAuthorisationRequestor ApplicationUser { get; }
        private IUserFolderContext UserFolders { get; }
        private ISystemSettingRepository SystemSettingRepository { get; }

        public FavouriteAuthoriser(IAuthorisationRequestor applicationUser, IUserFolderContext userFolders, ISystemSettingRepository systemSettingRepository)
        {
            ApplicationUser = applicationUser;
            UserFolders = userFolders;
            SystemSettingRepository = systemSettingRepository;
        }

        public void AuthoriseAdministrativeRemoveExternalID()
        {
            if (!ApplicationUser.IsAuthorised("Administration_Favourites"))
                throw new NotAuthorisedException();
        }

        public void AuthoriseCreate()
        {
            if (!ApplicationUser.IsAuthorised("SaveFavourite"))
                throw new NotAuthorisedException();
        }

        /// <summary>
        /// A favourite with no owner can be deleted only by a favourites administrator.
        /// </summary>
        public void AuthoriseDelete(Favourite entity)
        {
            if (ApplicationUser.IsAuthorised("Administration_Favourites"))
                return;

            if (entity.OwnerID.HasValue)
            {
                if (entity.OwnerID.Value == ApplicationUser.ID)
                    return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Passes for administrators, for ManageFavourites holders and for the owner; otherwise it
        /// passes when UserFolders.ExistsByFolderID reports the folder. Each test short-circuits,
        /// so the folder lookup runs last.
        /// </summary>
        public void AuthoriseRead(int folderID, UserId ownerID)
        {
            if (ApplicationUser.IsAuthorised("Administration_Favourites"))
                return;

            if (ApplicationUser.IsAuthorised("ManageFavourites"))
                return;

            if (ownerID.Value == ApplicationUser.ID)
                return;

            if (UserFolders.ExistsByFolderID(folderID))
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Unchanged values need no rights: a new favourite with a blank external ID, or an
        /// existing one whose ID is not being changed. Otherwise the External_Links setting is
        /// tested before any permission, so with it off even an administrator gets
        /// NotConfiguredException. Example: existing ID A, new ID B and the setting off throws the
        /// configuration error.
        /// </summary>
        public void AuthoriseSetExternalID(Models.Favourite model, Favourite existingModel)
        {
            if (existingModel == null && string.IsNullOrWhiteSpace(model.ExternalID))
                return;

            if (existingModel != null && existingModel.ExternalID == model.ExternalID)
                return;

            if (!SystemSettingRepository.External_Links)
                throw new NotConfiguredException("EXTERNAL_LINKS_NOT_CONFIGURED");

            if (ApplicationUser.IsAuthorised("Administration_Favourites"))
                return;

            // OwnerID is nullable here, so a favourite with no owner never matches the requestor's
            // ID.
            if (ApplicationUser.IsAuthorised("ExternalLinks") && model.OwnerID == ApplicationUser.ID)
                return;

            if (ApplicationUser.IsAuthorised("ExternalLinks") && ApplicationUser.IsAuthorised("ManageFavourites"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseSetOwner(Models.Favourite model)
        {
            // A model with no owner is not checked at all. A set owner must be the requestor
            // unless they hold one of the two favourites permissions.
            if (model.OwnerID.HasValue)
            {
                if (model.OwnerID.Value != ApplicationUser.ID
                    && !ApplicationUser.IsAuthorised("Administration_Favourites")
                    && !ApplicationUser.IsAuthorised("ManageFavourites"))
                {
                    throw new NotAuthorisedException();
                }
            }
        }

        public void AuthoriseShareWithFolders()
        {
            if (!ApplicationUser.IsAuthorised("ShareWithFolders") && !ApplicationUser.IsAuthorised("Administration_Favourites"))
            {
                throw new NotAuthorisedException();
            }
        }

        public void AuthoriseShareWithUsers()
        {
            if (!ApplicationUser.IsAuthorised("ShareWithUsers") && !ApplicationUser.IsAuthorised("Administration_Favourites"))
            {
                throw new NotAuthorisedException();
            }
        }

        public void AuthoriseUpdate(Favourite entity)
        {
            // Solution items are refused before the administrator check, so no one can update them
            // here. The error names the favourite's ID and name.
            if (entity.Solution != null)
                throw new NotValidException(
                    nameof(Favourite),
                    entity.ID.ToString(),
                    string.Format(
                        "CANNOT_UPDATE_SOLUTION_ITEM:{0}:{1}",
                        nameof(Favourite),
                        entity.Name))
                       ;

            if (ApplicationUser.IsAuthorised("Administration_Favourites"))
                return;

            // Ownership is tested before the save permission, so a non-owner without
            // ManageFavourites gets NOT_FAVOURITE_OWNER even if they also lack SaveFavourite.
            if (entity.OwnerID != ApplicationUser.ID && !ApplicationUser.IsAuthorised("ManageFavourites"))
                throw new NotAuthorisedException("NOT_FAVOURITE_OWNER");

            if (!ApplicationUser.IsAuthorised("SaveFavourite"))
                throw new NotAuthorisedException("NO_SAVE_FAVOURITE_PROFILE_SETTING");
        }

        public void AuthoriseUpdateSharing(Favourite entity)
        {
            // Same rules as AuthoriseUpdate, except that solution items are not refused.
            if (ApplicationUser.IsAuthorised("Administration_Favourites"))
                return;

            if (entity.OwnerID != ApplicationUser.ID && !ApplicationUser.IsAuthorised("ManageFavourites"))
                throw new NotAuthorisedException("NOT_FAVOURITE_OWNER");

            if (!ApplicationUser.IsAuthorised("SaveFavourite"))
                throw new NotAuthorisedException("NO_SAVE_FAVOURITE_PROFILE_SETTING");
        }
    }
}
