/*
 * Creates, lists, updates and deletes grouping dimensions using integer IDs, and passes a grouping
 * dimension's mapping collection to UpdateMappings. It has the same name as the Databases.Design
 * interface, which uses DatabaseId and Guids instead.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Groupings
{
    public interface IGroupingService
    {
        void Create(int databaseId, Guid parentDimensionGlobalId, Models.GroupingDimensionWithMappings model);
        void Delete(int groupingDimensionId);
        List<GroupingWithDimensions> GetAll(int databaseID);
        void Update(GroupingDimension model);
        void UpdateMappings(int groupingDimensionId, ICollection<GroupingMapping> models);
    }
}
