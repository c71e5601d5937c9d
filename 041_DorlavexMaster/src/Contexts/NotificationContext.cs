/*
 * Stores and reads notification records through the master entity sets, checking each model
 * against its validation attributes before a write. Create and Update both stamp Moment with the
 * current UTC time from the injected date-time provider, so the stored time is that of the latest
 * save and not any caller value. Every write goes straight to SaveChanges, and this class makes no
 * authorisation check.
 */
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    public class NotificationContext : EntityContext<Notification, EFNotification>, INotificationContext
    {
        public NotificationContext(IMasterEntities masterEntities, IDateTimeProvider dateTimeProvider)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
            DateTimeProvider = dateTimeProvider;
        }

        private IDateTimeProvider DateTimeProvider { get; }

        private IMasterEntities MasterEntities { get; }

        public int Create(Notification model)
        {
            Validate(model);

            // Overwrites any Moment the caller set, so the value always comes from the provider.
            model.Moment = DateTimeProvider.GetDateTimeUtcNow();
            
            var entity = new EFNotification();

            MapModelToEntity(model, entity);

            MasterEntities.EFNotifications.Add(entity);

            MasterEntities.SaveChanges();

            // The ID is filled in by SaveChanges, so it is read only after the save.
            return entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.EFNotifications.Remove(entity);

            MasterEntities.SaveChanges();
        }

        public System.Collections.Generic.IEnumerable<Notification> GetAll()
        {
            // Maps the whole table, with no filter, ordering or paging.
            var entities = MasterEntities.EFNotifications;
            return CreateModelsFromEntities(entities);
        }

        public Notification GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(Notification model)
        {
            Validate(model);
            
            // Stamped again on every update, so Moment records the last edit and not the creation.
            model.Moment = DateTimeProvider.GetDateTimeUtcNow();

            var entity = GetEntityByID(model.ID);
            
            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        #region Validation...

        static void Validate(Notification model)
        {
            // Validation attributes in model
            var messages = ValidateModel(model);

            // Throw message if anything is invalid
            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(Notification), model.ID.ToString(), messages));
            }
        }

        #endregion
       
    }
}
