/*
 * Declares notification create, update, delete, listing and lookup, plus the model and entity
 * mapping and lookup members for EFNotification.
 */
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface INotificationContext
    {
        /// <summary>
        /// Unlike the other Create methods in these contexts, this one returns an int to the
        /// caller.
        /// </summary>
        int Create( Notification model );
        void Delete( int id );
        IEnumerable<Notification> GetAll();
        Notification GetByID( int id );
        void Update( Notification model );

        // IModelContext implementations
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        void AddEntity( EFNotification entity );
        Notification CreateModelFromEntity( EFNotification entity );
        IEnumerable<Notification> CreateModelsFromEntities( IEnumerable<EFNotification> entities );
        EFNotification FindEntityByID( params object[] keyValues );
        EFNotification GetEntityByID( params object[] keyValues );
    }
}
