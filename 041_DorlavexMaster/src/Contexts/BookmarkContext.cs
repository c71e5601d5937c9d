/*
 * Stores per-user bookmarks that point at an entity by type and ID, and enforces that users only
 * read and delete their own. Create validates the model against the user's existing bookmarks
 * before adding it, and copies the generated ID back onto the model. Cleanup methods remove
 * bookmarks once the entity they point at is gone, either for all users or for a given set of
 * users.
 */
using Dorlavex.Master.Bookmarks.Validation;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    internal class BookmarkContext : EntityContext<Bookmark, EFBookmark>, IBookmarkContext
    {
        private IMasterEntities MasterEntities { get; }
        private IAuthorisationRequestor AuthorisationUser { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        public BookmarkContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationUser, IDateTimeProvider dateTimeProvider) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            AuthorisationUser = authorisationUser;
            DateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Validation runs before the entity is built, so an invalid bookmark never reaches the
        /// context.
        /// </summary>
        public void Create(Bookmark model)
        {
            Validate(model);
            var entity = new EFBookmark();

            MapModelToEntity(model, entity);
            entity.LastUpdated = DateTimeProvider.GetDateTimeUtcNow();

            MasterEntities.EFBookmarks.Add(entity);

            MasterEntities.SaveChanges();

            // The generated ID is only known after SaveChanges, so it is copied back last.
            model.ID = entity.ID;
        }

        public void Delete(int id, Action<string> deletedEntityTypeCaptor = null)
        {
            var entity = GetEntityByID(id);

            // Only the owning user may delete; the check runs before the captor is called or
            // anything is removed.
            if (entity.UserId != AuthorisationUser.ID)
            {
                throw new NotAuthorisedException("Cannot delete a bookmark that is not owned by the requesting user");
            }

            if (deletedEntityTypeCaptor != null)
            {
                // The captor receives the entity type before removal so the caller can react to
                // what was deleted.
                deletedEntityTypeCaptor(entity.EntityType);
            }

            MasterEntities.EFBookmarks.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public void CleanupBookmarksForEntity(string entityType, string entityId)
        {
            // Removes matching bookmarks for every user, not just the requester.
            var entities = MasterEntities.EFBookmarks
                                   .Where(bm => bm.EntityType == entityType
                                             && bm.EntityId == entityId);

            MasterEntities.EFBookmarks.RemoveRange(entities);
            MasterEntities.SaveChanges();
        }

        public void CleanupBookmarksForEntityAndUsers(string entityType, string entityId, IEnumerable<int> userIds)
        {
            var entities = MasterEntities.EFBookmarks
                                         .Where(b => b.EntityId == entityId
                                             && b.EntityType == entityType
                                             && userIds.Contains(b.UserId));

            MasterEntities.EFBookmarks.RemoveRange(entities);
            MasterEntities.SaveChanges();
        }

        public IEnumerable<Bookmark> GetAllBookmarks()
        {
            var bookmarks = MasterEntities.EFBookmarks.Where(ebm => ebm.UserId == AuthorisationUser.ID);
            return CreateModelsFromEntities(bookmarks);
        }

        public Bookmark GetBookmark(string entityId, string entityType)
        {
            // Scoped to the requesting user; a missing bookmark throws NotFoundException instead
            // of returning null.
            var bookmark = MasterEntities.EFBookmarks.FirstOrDefault(ebm => ebm.UserId == AuthorisationUser.ID && ebm.EntityId == entityId && ebm.EntityType == entityType);

            if (bookmark == null)
            {
                throw new NotFoundException(typeof(Bookmark));
            }

            return CreateModelFromEntity(bookmark);
        }

        private void Validate(Bookmark model)
        {
            var messages = ValidateModel(model);

            // Existing bookmarks are loaded for the model's own UserId, not the requester, and
            // passed to BookmarkValidator to check against.
            var allBookmarksForCurrentUser = MasterEntities.EFBookmarks.Where(efbm => efbm.UserId == model.UserId).ToList();

            var validator = new BookmarkValidator(CreateModelsFromEntities(allBookmarksForCurrentUser));

            messages.AddRange(validator.ValidateAndReturnMessages(model));

            // Model-level and validator messages are reported together in one NotValidException.
            if (messages.Any()) throw new NotValidException(new Report("Bookmark", model.ID.ToString(), messages));
        }
    }
}
