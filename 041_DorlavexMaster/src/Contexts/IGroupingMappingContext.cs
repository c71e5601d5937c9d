/*
 * Declares grouping mapping storage keyed by grouping dimension id: Create adds a collection under
 * one dimension id, and Delete takes that dimension id, not a mapping id.
 */
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts
{
    public interface IGroupingMappingContext : IEntityTypeContext<GroupingMapping, EFGroupingMapping>
    {
        void Create( int groupingDimensionId, ICollection<GroupingMapping> models );

        void Delete( int groupingDimensionId );

        IEnumerable<GroupingMapping> GetByGroupingDimensionID( int groupingDimensionId );
    }
}
