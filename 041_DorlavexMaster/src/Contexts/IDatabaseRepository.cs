/*
 * Declares database lookups and maintenance on top of the shared entity-type and identifier
 * contexts: existence checks, full and Mini listings, lookups by ids, display name, user, data
 * pool items or next run time, model and entity mapping, readiness and status queries, and
 * deletes.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Models;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.QueryModels;
using Shared.ContextHelpers;
using Shared.Models;

namespace Dorlavex.Master.Contexts
{

    /// <summary>
    /// Public interface for a database repository
    /// </summary>
    public interface IDatabaseRepository : IEntityTypeContext<Models.Database, EFDatabase>, IIdentifierContext<DatabaseId, DatabaseGuid>
    {
        bool DoesDatabaseExistByID( int id );
        /// <summary>
        /// checkAuth defaults to true here and in GetAll_Mini, so a caller opts out only by passing
        /// false.
        /// </summary>
        IEnumerable<Models.Database> GetAll( bool checkAuth = true );
        IEnumerable<DatabaseMini> GetAll_Mini( bool checkAuth = true );
        IEnumerable<Models.Database> GetAllRealTimeDatabases( );
        Models.Database GetByID( int id );
        RestrictionXml GetDefaultRestrictionXml( int databaseID );
        IEnumerable<Models.Database> GetAllDatabasesUsingItems( IEnumerable<DataPoolItem> items );
        IEnumerable<Models.Database> GetAllByDisplayName( string displayName );
        IEnumerable<Models.Database> GetAllForFavourites();
        IEnumerable<Models.Database> GetAllForUser( UserId userID );
        IEnumerable<Models.Database> GetAllToBuild( System.DateTime nextRunTime );
        IEnumerable<Models.Database> GetAllWithBuildJobID();
        IEnumerable<Models.Database> GetByIDs( IEnumerable<int> databaseIDs );
        IEnumerable<DatabaseMini> GetAllForUser_Mini( int userID );
        /// <summary>
        /// Turns the status string stored on an entity, together with that entity's id, into a
        /// model DatabaseStatus.
        /// </summary>
        DatabaseStatus GetModelStatusFromEntity( string entityStatus, int entityId );


        // IModelContext implementations
        Models.Database CreateModelFromEntity( EFDatabase entity );
        IEnumerable<Models.Database> CreateModelsFromEntities( IEnumerable<EFDatabase> entities );
        /// <summary>
        /// Maps a model onto an existing EFDatabase entity, the reverse direction of
        /// CreateModelFromEntity.
        /// </summary>
        void PublicMapModelToEntity( Models.Database model, EFDatabase entity );
        #region Workhorses

        bool IsDatabaseReady( int databaseID );

        /// <summary>
        /// Delete comes in three forms: by id, by a list of ids, or by an EFDatabase entity
        /// instance.
        /// </summary>
        void Delete( int id );
        void Delete( List<int> ids );
        void Delete( EFDatabase database );

        // Get status methods
        DatabaseStatus GetStatus( int databaseID );

        /// <summary>
        /// Returns a Maybe, so a database without a version id yields an empty result instead of a
        /// number.
        /// </summary>
        Maybe<int> GetVersionID( int databaseID );

        #endregion
    }
}
