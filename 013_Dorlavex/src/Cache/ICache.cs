/*
 * Extends the core cache with database metadata, entity, property, size, query result, import,
 * sync preview and CRM lookup caches, plus a UserID.
 */
using Dorlavex.Master.Caches;
using Shared.Cache;

namespace Dorlavex.Cache
{
    public interface ICache : ICacheCore
    {
        IDatabaseMetadataCache DatabaseMetadataCache { get; }
        DatabaseEntitiesCache DatabaseEntitiesCache { get; }
        DatabasePropertiesCache DatabasePropertiesCache { get; }
        /// <summary>
        /// Exposed through its interface, unlike most of the other caches, which are concrete
        /// types.
        /// </summary>
        IDatabaseSizeCache DatabaseSizeCache { get; }
        QueryResultCache QueryResultCache { get; }
        UserDatabaseMetadataCache UserDatabaseMetadataCache { get; }
        int UserID { get; }
        UserImportDataCache UserImportDataCache { get; }
        SyncViewPreviewCache SyncViewPreviewCache { get; }
        CRMCustomEntitySqlLookupCache CRMCustomEntitySqlLookupCache { get; }
    }
}
