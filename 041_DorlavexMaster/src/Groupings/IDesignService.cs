/*
 * Creates a grouping under a database's parent dimension, while UpdateItem and UpdateModified act
 * on a grouping by its integer ID.
 */
using System;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Groupings
{
    public interface IDesignService
    {
        Grouping CreateGrouping(int databaseId, Guid parentDimensionGlobalId, GroupingDimension groupingDimension);
        void UpdateItem(int groupingId);
        void UpdateModified(int groupingId);
    }
}
