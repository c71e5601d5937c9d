/*
 * Declares query log creation, paged reads with optional search and username filters, lookup by
 * id, distinct usernames, and the same entity mapping members the audit log context declares.
 */
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a logQuery context
    /// </summary>
    public interface ILogQueryContext
    {
        void Create( LogQuery model );
        PageResponse<LogQuery> GetAll( PageRequest pageRequest, string search = null, string username = null );
        LogQuery GetByID( int id );
        IEnumerable<string> UniqueUsernames();

        // IModelContext implementations
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        void AddEntity( EFLogQuery entity );
        LogQuery CreateModelFromEntity( EFLogQuery entity );
        IEnumerable<LogQuery> CreateModelsFromEntities( IEnumerable<EFLogQuery> entities );
        /// <summary>
        /// FindEntityByID and GetEntityByID both take key values as a params array, so composite
        /// keys can be passed positionally.
        /// </summary>
        EFLogQuery FindEntityByID( params object[] keyValues );
        EFLogQuery GetEntityByID( params object[] keyValues );
    }
}
