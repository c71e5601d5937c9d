/*
 * Stores alert cache records through the shared master entities and keeps at most one record for
 * each user and favourite pair. Create and Update both run Validate first, which throws
 * NotValidException if there are any messages. Each write then maps the model onto an entity and
 * saves at once. TryUpdateElseCreate falls back to Create when Update raises NotFoundException.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using System.Linq;
using AlertCache = Dorlavex.Master.Models.AlertCache;

namespace Dorlavex.Master.Contexts
{
    internal class AlertCacheContext : EntityContext<AlertCache, Entities.AlertCache>, IAlertCacheContext
    {
        private IMasterEntities MasterEntities { get; }

        public AlertCacheContext(IMasterEntities masterEntities)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }
        public void Create(AlertCache model)
        {
            Validate(model);

            var entity = new Entities.AlertCache();
            MapModelToEntity(model, entity);
            MasterEntities.AlertCaches.Add(entity);
            MasterEntities.SaveChanges();
            // The database assigns the ID during SaveChanges, so it is copied back onto the
            // caller's model afterwards.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            MasterEntities.AlertCaches.Remove(entity);
            MasterEntities.SaveChanges();
        }
        
        public AlertCache FindByUserFavourite(int userID, int favoriteID)
        {
            // Validate keeps the user and favourite pair unique, so at most one row should match.
            var entity = MasterEntities.AlertCaches.FirstOrDefault(ac => ac.UserID == userID && ac.FavouriteID == favoriteID);
            return CreateModelFromEntity(entity);
        }


        public AlertCache GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void TryUpdateElseCreate(AlertCache model)
        {
            try
            {
                Update(model);
            }
            catch (NotFoundException)
            {
                // Create validates again and replaces the model's ID with the one the database
                // assigned.
                Create(model);
            }
        }

        public void Update(AlertCache model)
        {
            Validate(model);
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            MasterEntities.SaveChanges();
        }

        private void Validate(AlertCache model)
        {
            var messages = ValidateModel(model);

            // Leaving out the model's own ID stops a record from counting as its own duplicate
            // when it is updated.
            if (MasterEntities.AlertCaches.Any(ac => ac.ID != model.ID &&
                                            ac.FavouriteID == model.FavouriteID &&
                                            ac.UserID == model.UserID))
            {
                messages.Add(new Shared.Validation.Message("AlertCache", "NOT_UNIQUE"));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Shared.Validation.Report("AlertCache", model.ID.ToString(), messages));
            }
        }
    }
}
