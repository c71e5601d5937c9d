/*
 * Declares defined-period storage on top of the shared entity-type context: create one or many,
 * update, delete, lookups by id, by database and name, by database and user, or by period type id,
 * and checks on existence, database membership and name use.
 */
using System.Collections.Generic;
using Shared.ContextHelpers;
using EFDefinedPeriod = Dorlavex.Master.Entities.DefinedPeriod;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a definedPeriod context
    /// </summary>
    public interface IDefinedPeriodContext : IEntityTypeContext<DefinedPeriod, EFDefinedPeriod>
    {
        void Create( DefinedPeriod definedPeriod );
        DefinedPeriod FindByDatabaseIDAndName( int databaseID, string name );
        IEnumerable<DefinedPeriod> FindDatabaseDefinedPeriods( int databaseID );
        IEnumerable<DefinedPeriod> GetAll();
        IEnumerable<DefinedPeriod> GetAllForDatabase( int databaseID );
        IEnumerable<DefinedPeriod> GetAllForDatabaseAndUser( int databaseID, int userID );
        DefinedPeriod GetByID( int id );

        string GetNameByID( int id );
        bool DoesDefinedPeriodExist( int definedPeriodID );
        bool DoesDefinedPeriodBelongToDatabase( int definedPeriodID, int databaseID );

        // period functions
        IEnumerable<DefinedPeriod> FindAllDefinedPeriodsForDatabaseAndPeriodType( int databaseID, int periodTypeId );
        IEnumerable<DefinedPeriod> GetOtherPeriodsForDatabase( int databaseID, int periodID );
        /// <summary>
        /// Takes a period id along with the name and database id; the ExcludingID variant below
        /// takes only the name and database id.
        /// </summary>
        bool IsDatabaseDefinedPeriodNameUsed( string name, int databaseID, int periodID );
        bool IsDatabaseDefinedPeriodNameUsedExcludingID( string name, int databaseID );
        /// <summary>
        /// User-level counterpart of the name check, adding a user id to the name, database id and
        /// period id.
        /// </summary>
        bool IsUserDefinedPeriodNameUsed( string name, int databaseID, int periodID, int userID );
        void Update( DefinedPeriod model );
        void CreateMany( List<DefinedPeriod> models );
        void Delete( int id );
    }
}
