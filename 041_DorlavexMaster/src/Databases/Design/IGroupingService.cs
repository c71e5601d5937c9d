/*
 * Creates, lists, updates and deletes groupings under a parent dimension of a database, naming the
 * parent by its global Guid and an existing grouping by a correlation Guid.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Databases.Design
{
    public interface IGroupingService
    {
        Result<GroupingResponse> CreateGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, GroupingRequest request);

        Result<IEnumerable<GroupingResponse>> GetGroupings(DatabaseId databaseId, Guid parentDimensionGlobalId);

        Result DeleteGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, Guid correlationId);

        Result<GroupingResponse> UpdateGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, Guid correlationId, GroupingRequest request);
    }
}
