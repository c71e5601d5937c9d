using System.Collections.Generic;
using System.Collections.Immutable;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.DataProvenance;

/// <summary>
/// Lineage lookups stay within the database of the given object, and each failure comes back as a
/// SqlError rather than an exception. Both directions take the same SqlObjectInfo shape, so the
/// result of one call can be passed straight into the next to walk a dependency chain.
/// </summary>
public interface ISqlLineageHelper
{
    /// <summary>
    /// Fetches SQL objects (e.g. tables, views, and user-defined functions) in the same database as <paramref
    /// name="sqlObject"/> which reference that database object. Does not yet support different databases.
    ///
    /// See https://docs.microsoft.com/en-us/sql/relational-databases/system-catalog-views/sys-sql-expression-dependencies-transact-sql?view=sql-server-ver15
    /// or https://docs.microsoft.com/en-us/sql/relational-databases/system-catalog-views/sys-dm-sql-referencing-entities-transact-sql?view=sql-server-ver15
    /// for more info
    /// </summary>
    Result<IEnumerable<SqlObjectInfo>, SqlError> GetReferencingObjects(SqlObjectInfo sqlObject);
    /// <summary>
    /// Fetches SQL objects (e.g. tables, views, and user-defined functions) in the same database as <paramref
    /// name="sqlObject"/> which <paramref name="sqlObject"/> references. Does not yet support different databases.
    ///
    /// See <see cref="SqlDependencyTypes.Referenced"/> for list of supported SQL object types.
    ///
    /// See https://docs.microsoft.com/en-us/sql/relational-databases/system-catalog-views/sys-sql-expression-dependencies-transact-sql?view=sql-server-ver15
    /// or https://docs.microsoft.com/en-us/sql/relational-databases/system-catalog-views/sys-dm-sql-referencing-entities-transact-sql?view=sql-server-ver15
    /// for more info
    /// </summary>
    Result<IEnumerable<SqlObjectInfo>, SqlError> GetReferencedObjects(SqlObjectInfo sqlObject);
}
