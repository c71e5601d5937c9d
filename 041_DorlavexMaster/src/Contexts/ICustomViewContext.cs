/*
 * Declares custom view persistence over the Models type, listing by database id and dimension
 * name, and mapping from the entity type aliased as EFCustomView.
 */
using System.Collections.Generic;
using EFCustomView = Dorlavex.Master.Entities.CustomView;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface ICustomViewContext
    {
        void Create( CustomView model );
        void Delete( int id );
        IEnumerable<CustomView> GetAllByDatabaseAndDimension( int databaseID, string dimension );
        CustomView GetByID( int id );
        void Update( CustomView model );

        // IModelContext implementations
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        /// <summary>
        /// Converts one entity into a Models.CustomView; the next member does the same for a
        /// sequence.
        /// </summary>
        CustomView CreateModelFromEntity( EFCustomView entity );
        IEnumerable<CustomView> CreateModelsFromEntities( IEnumerable<EFCustomView> entities );
    }
}
