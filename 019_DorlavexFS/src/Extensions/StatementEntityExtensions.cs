/*
 * Query helpers for statements. One filters out soft-deleted rows unless told to keep them; the
 * other finds the top-level dimension GUID already used in a database.
 */
using Dorlavex.FS.Entities;
using Dorlavex.Identity;
using System;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.FS.Extensions
{
    internal static class StatementEntityExtensions
    {
        internal static IQueryable<EFStatement> WhereIncludeDeleted(this IQueryable<EFStatement> entityDbSet, bool includeDeleted = false)
        {
            // includeDeleted becomes part of the query, so true returns every row and false
            // returns only rows not marked deleted.
            return entityDbSet.Where(s => includeDeleted == true || s.IsDeleted == false);
        }

        internal static Guid? GetTLDGlobalIdIfExists(this IQueryable<EFStatement> entityDbSet,
            DatabaseId databaseId, string topLevelDimensionName)
        {
            // FirstOrDefault has no ordering here, so if several live statements share the name,
            // the GUID of any one of them may come back; it returns null when none match.
            var existingStatementWithTLDAndDatabase = entityDbSet.FirstOrDefault(stat =>
                stat.DatabaseID == databaseId.Value && 
                stat.TopLevelDimension == topLevelDimensionName &&
                !stat.IsDeleted);

            return existingStatementWithTLDAndDatabase?.TopLevelDimensionGlobalID;
        }
    }
}
