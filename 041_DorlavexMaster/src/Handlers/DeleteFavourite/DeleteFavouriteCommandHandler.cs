/*
 * Deletes a favourite for a user, or removes only that user's share of it, depending on who owns
 * it and on the command's flags. Handle loads the favourite, refuses items linked to a solution,
 * and resolves the target user from the command or the requesting user. Each deletion goes through
 * DeleteFavourite, which optionally audits, removes the entity, drops UserDefaultView settings
 * that point at it and cleans its bookmarks. Changes are only staged on the injected sets; no save
 * method is called in this code.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Handlers.RemoveShare;
using Dorlavex.SharedModels;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Handlers.DeleteFavourite
{
    public class DeleteFavouriteCommandHandler : ICommandHandler<DeleteFavouriteCommand>
    {
        private DbSet<Favourite> DbFavourites { get; }
        private DbSet<EFSetting> DbSettings { get; }
        private DbSet<EFSubscribe> DbSubscribes { get; }
        private DbSet<UserFavourite> DbUserFavourites { get; }

        private ICommandHandler<RemoveShareCommand> RemoveShareCommandHandler { get; }
        private IAuthorisationRequestor User { get; }
        private IMasterEntities MasterEntites { get; }
        private IBookmarkContext BookmarkContext { get; }
        private IInternalLogAuditContext AuditLogger { get; }

        /// <summary>
        /// Only masterEntities, user, bookmarkContext and auditLogger are null-checked;
        /// removeShareCommandHandler is stored as given and used only on the non-owner share path.
        /// </summary>
        internal DeleteFavouriteCommandHandler(IMasterEntities masterEntities, IAuthorisationRequestor user, IBookmarkContext bookmarkContext, IInternalLogAuditContext auditLogger, ICommandHandler<RemoveShareCommand> removeShareCommandHandler)
        {
            if (masterEntities == null)
            {
                throw new ArgumentNullException(nameof(masterEntities));
            }

            MasterEntites = masterEntities;
            DbFavourites = masterEntities.Favourites;
            DbSettings = masterEntities.EFSettings;
            DbSubscribes = masterEntities.EFSubscribes;
            DbUserFavourites = masterEntities.UserFavourites;
            User = user ?? throw new ArgumentNullException(nameof(user));
            BookmarkContext = bookmarkContext ?? throw new ArgumentNullException(nameof(bookmarkContext));
            AuditLogger = auditLogger ?? throw new ArgumentNullException(nameof(auditLogger));
            RemoveShareCommandHandler = removeShareCommandHandler;
        }

        public void Handle(DeleteFavouriteCommand command)
        {
            var favouriteToDelete = DbFavourites.FirstOrDefault(fav => fav.ID == command.FavouriteID);
            // The target user is UserToDeleteForId when it has a value, otherwise the requesting
            // user's ID; a null UserToDeleteForId falls back to User.ID.
            var idOfUserToDeleteFor = command.UserToDeleteForId.HasValue ? command.UserToDeleteForId.GetValueOrDefault() : User.ID;

            if (favouriteToDelete != null)
            {
                // A favourite tied to a solution is never deleted here, whoever asks; a validation
                // report carrying its name is thrown instead.
                if (favouriteToDelete.SolutionID != null)
                {
                    var validationMessages = new List<Message>()
                    {
                            new Message( $"CANNOT_DELETE_SOLUTION_ITEM:{nameof(Favourite)}:{favouriteToDelete.Name}")
                    };
                    throw new NotValidException(new Report(nameof(Favourite), command.FavouriteID.ToString(), validationMessages));
                }

                if (favouriteToDelete.OwnerID != null && favouriteToDelete.OwnerID.Value == idOfUserToDeleteFor)
                {
                    DeleteFavourite(favouriteToDelete, command);
                    return;
                }

                // An unowned favourite is deleted only when it has no folders and no user links;
                // with either present it matches no branch and Handle returns without changes.
                if (favouriteToDelete.OwnerID == null && favouriteToDelete.Folders.Count == 0 && favouriteToDelete.UserFavourites.Count == 0)
                {
                    DeleteFavourite(favouriteToDelete, command);
                    return;
                }

                if (favouriteToDelete.OwnerID != null && favouriteToDelete.OwnerID.Value != idOfUserToDeleteFor)
                {
                    // For a target user who isn't the owner, the flag chooses between removing
                    // just that user's share through the remove-share handler and deleting the
                    // whole favourite.
                    if (command.DeleteShareIfNotTheOwner)
                    {
                        RemoveShareCommandHandler.Handle(new RemoveShareCommand {FavouriteID = command.FavouriteID, UserID = idOfUserToDeleteFor});
                        return;
                    }

                    DeleteFavourite(favouriteToDelete, command);
                }
            }
            else
            {
                // The not-found error names the models Favourite type rather than the entity type.
                throw new NotFoundException(typeof(Dorlavex.Master.Models.Favourite), command.FavouriteID.ToString());
            }
        }

        private void DeleteFavourite(Favourite favouriteToDelete, DeleteFavouriteCommand command)
        {
            // The audit entry records the requesting user, not idOfUserToDeleteFor, and is written
            // before the entity is removed.
            if (command.WithAudit)
            {
                AuditLogger.LogFavouriteDeleted(User, favouriteToDelete);
            }

            DbFavourites.Remove(favouriteToDelete);
            RemoveDefaultViewSettingsThatReferenceFavourite(command);
            BookmarkContext.CleanupBookmarksForEntity("Favourite", command.FavouriteID.ToString());
        }

        private void RemoveDefaultViewSettingsThatReferenceFavourite(
            DeleteFavouriteCommand command)
        {
            // Settings match on name "UserDefaultView" and a value equal to the favourite ID as
            // text, so ID 42 matches Value "42"; ToList runs the query before any removal.
            var defaultViewSettingsForThisFavourite = DbSettings
                .Where(setting =>
                    setting.Name == "UserDefaultView" &&
                    setting.Value == command.FavouriteID.ToString())
                .ToList();

            // RemoveRange is called only when at least one setting matched.
            if (defaultViewSettingsForThisFavourite.Any())
            {
                DbSettings.RemoveRange(defaultViewSettingsForThisFavourite);
            }
        }
    }
}
