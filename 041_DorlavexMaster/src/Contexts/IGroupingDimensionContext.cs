/*
 * Declares grouping dimension create, read, update and delete, listing by grouping id, and
 * dimensions with mappings either by id or converted from EFGroupingDimension entities.
 */
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IGroupingDimensionContext
    {
        void Create( GroupingDimension model );
        IEnumerable<GroupingDimensionWithMappings> CreateFullModelsFromEntities(IEnumerable<EFGroupingDimension> entities);
        void Delete( int id );
        GroupingDimension Get( int id );
        IEnumerable<GroupingDimension> GetByGroupingID( int groupingId );
        GroupingDimensionWithMappings GetWithMappings( int id );
        void Update( GroupingDimension model );
    }
}
