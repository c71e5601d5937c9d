/*
 * UserNotification storage keyed by a pair of user ID and notification ID: create, update, delete,
 * lookup and a full listing. It also offers entity-level helpers for EFUserNotification: adding,
 * finding or getting by key values, converting entities to models, and a model-to-entity property
 * map.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserNotificationContext
    {
        void Create(UserNotification model);

        void Delete(int userID, int notificationID);
        
        IEnumerable<UserNotification> GetAll();

        UserNotification GetByID(int userID, int notificationID);
        
        void Update(UserNotification model);

        Dictionary<string, string> ModelToEntityPropertiesMap { get; }

        void AddEntity(EFUserNotification entity);

        UserNotification CreateModelFromEntity(EFUserNotification entity);

        IEnumerable<UserNotification> CreateModelsFromEntities(IEnumerable<EFUserNotification> entities);

        EFUserNotification FindEntityByID(params object[] keyValues);

        EFUserNotification GetEntityByID(params object[] keyValues);
    }
}
