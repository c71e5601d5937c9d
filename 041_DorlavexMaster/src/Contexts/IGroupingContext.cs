/*
 * Declares grouping create, read, update and delete, a per-database listing that includes
 * dimensions, and OrDefault lookups keyed by an app-generated data id or a dimension global Guid.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IGroupingContext
    {
        void Create( Grouping model );

        void Delete( int id );

        Grouping Get( int id );

        Grouping GetOrDefaultByAppGeneratedDataID( int id );

        GroupingWithDimensions GetOrDefaultWithDimensionsByAppGeneratedDataID( int id );

        Grouping GetOrDefaultByDimensionGlobalID( System.Guid id );

        List<GroupingWithDimensions> GetAll( int databaseID );

        void Update( Grouping model );
    }
}
