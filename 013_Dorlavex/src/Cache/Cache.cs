/*
 * Builds a set of typed caches that all share one CacheCore store and keep their entries apart by
 * region name, one region per cache class. DatabaseMetadataCache is the hub. It reads a database's
 * metadata through the master connection and caches it against a timestamp of the last build or
 * post-build change. The entity, property, size, query-result and per-user metadata caches ask it
 * for a version string and pass that along with their own keys. A rebuild therefore gives them a
 * new version without any explicit clearing. All lookups take database names, so the ID-based
 * caches resolve the name through the database repository on every call.
 */
namespace Dorlavex.Cache
{
	using System.Data;
	using Dorlavex.Database.Metadata;
	using Dorlavex.Identity;
	using Dorlavex.Master.Abstractions.Connection;
	using Dorlavex.Master.Caches;
	using Dorlavex.Master.Connections;
	using Dorlavex.Master.Contexts;
	using Dorlavex.Master.ETL.Interfacing.SqlEnrichment;
	using Dorlavex.Models.Master;
	using Dorlavex.Query.ListEntities;
	using Dorlavex.QueryModels;
	using Dorlavex.SharedModels;
	using Shared.Cache;
	using Shared.Extensions;
	using Shared.Logging;

	/// <summary>
	/// Per-user container whose base CacheCore holds the actual entries for every sub-cache created
	/// in the constructor.
	/// </summary>
	public class Cache : CacheCore, ICache
	{
		/// <summary>
		/// DatabaseMetadataCache must be created first, because five of the caches below receive it
		/// and read versions from it. Each sub-cache gets this instance as its store, so they all
		/// write into the same CacheCore and differ only by region.
		/// </summary>
		public Cache(AppContext appContext, IOrganisation org, int userID, System.Lazy<IAuthorisationRequestor> lazyAuthorisationRequestor, System.Lazy<IRestrictionsProvider> lazyRestrictionsProvider, string cacheID) : base(cacheID)
		{
			UserID = userID;
			var dbRepo = appContext.Master.DatabaseRepository;
			DatabaseMetadataCache = new DatabaseMetadataCache(this, org);
			DatabaseEntitiesCache = new DatabaseEntitiesCache(this, DatabaseMetadataCache, dbRepo);
			DatabasePropertiesCache = new DatabasePropertiesCache(this, DatabaseMetadataCache, dbRepo);
			DatabaseSizeCache = new DatabaseSizeCache(this, DatabaseMetadataCache, org.MasterConnectionString);
			QueryResultCache = new QueryResultCache(this, DatabaseMetadataCache, dbRepo);

			// Sync view previews read through the sync connection string with a read-committed
			// connection factory, unlike the other caches, which use the master connection.
			SyncViewPreviewCache = new SyncViewPreviewCache(this, new SyncViewPreviewCreator(
				new BoundIsolatedReadCommittedSqlConnectionFactory(org.SyncConnectionString, new IsolatedReadCommittedSqlConnectionFactory()),
				new CoreDatabaseNames(org)));

			// The statement and budget-mapping services are built here from the master connection
			// string. The lazy authorisation and restriction providers are passed through without
			// being resolved.
			UserDatabaseMetadataCache = new UserDatabaseMetadataCache(this, org.MasterConnectionString, DatabaseMetadataCache,
					Dorlavex.FS.StatementsService.CreateWithMasterConnectionString(org.MasterConnectionString, lazyAuthorisationRequestor, lazyRestrictionsProvider),
					Dorlavex.FS.BudgetMappingsService.CreateWithMasterConnectionString(org.MasterConnectionString, lazyAuthorisationRequestor),
					appContext.Master.StatementLayoutsService);

			UserImportDataCache = new UserImportDataCache(this);

			CRMCustomEntitySqlLookupCache = new CRMCustomEntitySqlLookupCache(this);
		}

		public CRMCustomEntitySqlLookupCache CRMCustomEntitySqlLookupCache { get; }
		public DatabaseEntitiesCache DatabaseEntitiesCache { get; }
		public IDatabaseMetadataCache DatabaseMetadataCache { get; }
		public DatabasePropertiesCache DatabasePropertiesCache { get; }
		public IDatabaseSizeCache DatabaseSizeCache { get; }
		public QueryResultCache QueryResultCache { get; }
		public SyncViewPreviewCache SyncViewPreviewCache { get; }
		public UserDatabaseMetadataCache UserDatabaseMetadataCache { get; }
		public int UserID { get; }
		public UserImportDataCache UserImportDataCache { get; }
	}

	public class CRMCustomEntitySqlLookupCache
	{
		public CRMCustomEntitySqlLookupCache(ICacheCore cache)
		{
			Cache = cache;
		}

		private ICacheCore Cache { get; }

		/// <summary>
		/// The region name is the class name, so a key here cannot collide with the same string
		/// stored by another sub-cache.
		/// </summary>
		private StoragePolicy StoragePolicy = new StoragePolicy()
		{
			RegionName = nameof(CRMCustomEntitySqlLookupCache),
			MinRetainedInRegion = 1,
		};

		/// <summary>
		/// The key is the related entity name alone. The context is used only when no entry exists,
		/// so a later call with a different context gets back the dictionary built from the first
		/// one.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CRM.Models.SqlLookupValue>> RetrieveValues(string relatedEntity, CRM.Contexts.CustomisationContext context)
		{
			return Cache.RetrieveOrGenerateValue(relatedEntity, () =>
			{
				return context.GetSqlLookupValuesDictionaryForRelatedEntity(relatedEntity, true);
			}, policy: StoragePolicy);
		}

		/// <summary>
		/// Removing the entry first forces RetrieveValues to call the generator again, so this
		/// always rebuilds from the given context.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CRM.Models.SqlLookupValue>> ReloadValues(string relatedEntity, CRM.Contexts.CustomisationContext context)
		{
			Cache.Remove(relatedEntity, StoragePolicy);
			return RetrieveValues(relatedEntity, context);
		}
	}

	public class DatabaseEntitiesCache
	{
		private ICacheCore Cache { get; }
		private IDatabaseRepository Databases { get; }
		private IDatabaseMetadataCache DatabaseMetadataCache { get; }

		private StoragePolicy StoragePolicy = new StoragePolicy()
		{
			RegionName = nameof(DatabaseEntitiesCache),
			MinRetainedInRegion = 1,
		};

		public DatabaseEntitiesCache(ICacheCore cache, IDatabaseMetadataCache dbMetadataCache, IDatabaseRepository dbRepo)
		{
			Cache = cache;
			Databases = dbRepo;
			DatabaseMetadataCache = dbMetadataCache;
		}

		/// <summary>
		/// This is a read-only lookup with no generator, so callers compute the entities themselves
		/// and call StoreValues. The ID is resolved to a name on each call, only to obtain the
		/// version string.
		/// </summary>
		public System.Collections.Generic.List<DatabaseEntityResult> RetrieveValues(int databaseID, string dimension)
		{
			var database = Databases.GetByID(databaseID);
			return Cache.Retrieve<System.Collections.Generic.List<DatabaseEntityResult>>(
				DatabaseEntityValuesCacheKey(databaseID, dimension),
				StoragePolicy,
				DbVersion(database.Name));
		}

		public void StoreValues(System.Collections.Generic.List<DatabaseEntityResult> entities, int databaseID, string dimension)
		{
			var database = Databases.GetByID(databaseID);
			// The entry is stored with the current database version, so values written before a
			// rebuild carry the old version.
			Cache.Store(DatabaseEntityValuesCacheKey(databaseID, dimension), entities, StoragePolicy, DbVersion(database.Name));
		}

		private static string DatabaseEntityValuesCacheKey(int databaseID, string dimension)
		{
			// For example, database 5 and dimension "Account" give the key "5:Account".
			return $"{databaseID}:{dimension}";
		}

		/// <summary>
		/// Each call goes through DatabaseMetadataCache, which opens a master connection and checks
		/// readiness even when the metadata is already cached.
		/// </summary>
		private string DbVersion(string databaseName)
		{
			return DatabaseMetadataCache.GetOrGenerateValue(databaseName).LastModifiedOpaque;
		}
	}

	public class DatabaseMetadataCache : IDatabaseMetadataCache
	{
		private const string DATE_FORMAT = "yyyyMMddHHmmss";

		private StoragePolicy StoragePolicy { get; } = new StoragePolicy()
		{
			RegionName = nameof(DatabaseMetadataCache),
			SlidingExpiry = System.TimeSpan.FromHours(12),
		};

		public DatabaseMetadataCache(ICacheCore cache, IOrganisation org)
		{
			Cache = cache;
			MasterSqlConnectionString = org.MasterConnectionString;
		}

		private ICacheCore Cache { get; }
		private string MasterSqlConnectionString { get; }

		/// <summary>
		/// The readiness check runs first, and an unready database yields the unavailable pair
		/// without touching the cache. Any exception, including one raised while computing the
		/// version, is logged and turned into the unavailable pair, so callers never see it thrown.
		/// </summary>
		private (DatabaseMetadata, DatabaseMetadataView) GetOrGenerateInternal(string databaseName)
		{
			try
			{
				using (var sqlConnection = new System.Data.SqlClient.SqlConnection(MasterSqlConnectionString))
				{
					if (!Shared.Utilities.DorlavexDatabaseIsReady(new Shared.Sql.Connection.WrappedSqlConnection(sqlConnection), databaseName))
					{
						return (DatabaseMetadata.UnavailableDatabase(), DatabaseMetadataView.UnavailableDatabase);
					}
					else
					{
						// LastTimeDbTouched is an argument, so it is evaluated before the lookup
						// on every call, hit or miss. The generator reuses sqlConnection and is
						// only valid inside this using block.
						var metadata = Cache.RetrieveOrGenerateValue(databaseName, () =>
						{
							var databaseMetadata = new DatabaseMetadata(databaseName, new Shared.Sql.Connection.WrappedSqlConnection(sqlConnection));
							var databaseMetadataView = new DatabaseMetadataView(databaseMetadata);
							return (databaseMetadata, databaseMetadataView);
						}, LastTimeDbTouched(databaseName, sqlConnection), policy: StoragePolicy);

						return (metadata.Item1, metadata.Item2);
					}
				}
			}
			catch (System.Exception ex)
			{
				Logger.Error(ex, $"Exception getting metadata for database '{databaseName}'.");
				return (DatabaseMetadata.UnavailableDatabase(), DatabaseMetadataView.UnavailableDatabase);
			}
		}

		/// <summary>
		/// This takes the later of the build time and the post-build modified time. Null values
		/// compare false under lifted operators and are skipped. When neither is set, the current
		/// UTC time is used instead, so the version changes on every call made at least a second
		/// apart. The format gives 14 digits, for example "20010203040506".
		/// </summary>
		private static string LastTimeDbTouched(string databaseName, System.Data.SqlClient.SqlConnection sqlConnection)
		{
			var dbBuilt = Shared.Utilities.DorlavexDatabaseLastBuilt(new Shared.Sql.Connection.WrappedSqlConnection(sqlConnection), databaseName);
			var postBuildModifiedOn = GetPostBuildModifiedOn(databaseName, sqlConnection);

			var lastRebuild = new System.DateTime();
			if (dbBuilt > lastRebuild) lastRebuild = dbBuilt.Value;
			if (postBuildModifiedOn > lastRebuild) lastRebuild = postBuildModifiedOn.Value;

			if (lastRebuild == default(System.DateTime)) lastRebuild = System.DateTime.UtcNow;
			
			return lastRebuild.ToString(DATE_FORMAT);
		}

		/// <summary>
		/// The connection is moved to the target database to read the option, then moved back.
		/// DatabaseMetadata is later constructed on this same connection. If GetValue throws, the
		/// move back is skipped and the exception reaches the catch in GetOrGenerateInternal.
		/// </summary>
		private static System.DateTime? GetPostBuildModifiedOn(string databaseName, System.Data.SqlClient.SqlConnection sqlConnection)
		{
			var dbStartedOn = sqlConnection.Database;
			
			var wrappedSqlConnection = new Shared.Sql.Connection.WrappedSqlConnection(sqlConnection);
			wrappedSqlConnection.ChangeDatabaseAndOpen(databaseName);
			
			var postBuildModifiedOn = new Dorlavex.Database.Options.DatabasePostBuildModifiedOnFacade(wrappedSqlConnection).GetValue();
			
			wrappedSqlConnection.ChangeDatabaseAndOpen(dbStartedOn);

			return postBuildModifiedOn;
		}

		/// <summary>
		/// The view and the value each run the full internal path, so a caller needing both pays
		/// for two readiness checks and version reads.
		/// </summary>
		public DatabaseMetadataView GetOrGenerateView(string databaseName)
		{
			return GetOrGenerateInternal(databaseName).Item2;
		}
		
		public DatabaseMetadata GetOrGenerateValue(string databaseName)
		{
			return GetOrGenerateInternal(databaseName).Item1;
		}

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
	}

	public class DatabasePropertiesCache
	{
		readonly StoragePolicy StoragePolicy = new StoragePolicy()
		{
			RegionName = nameof(DatabasePropertiesCache),
			MinRetainedInRegion = 1,
		};

		/// <summary>
		/// This takes the concrete Cache but stores it only through ICacheCore.
		/// </summary>
		public DatabasePropertiesCache(Cache cache, IDatabaseMetadataCache dbMetadataCache, IDatabaseRepository dbRepo)
		{
			Cache = cache;
			DatabaseMetadataCache = dbMetadataCache;
			Databases = dbRepo;
		}

		private ICacheCore Cache { get; }
		private IDatabaseMetadataCache DatabaseMetadataCache { get; }
		private IDatabaseRepository Databases { get; }

		/// <summary>
		/// The key adds the property to the entity key, for example "5:Account:Region". Misses are
		/// filled by callers through StoreValues.
		/// </summary>
		public System.Collections.Generic.List<string> RetrieveValues(int databaseID, string dimension, string property)
		{
			var database = Databases.GetByID(databaseID);
			return Cache.Retrieve<System.Collections.Generic.List<string>>(
				DatabasePropertyValuesCacheKey(databaseID, dimension, property),
				StoragePolicy,
				DbVersion(database.Name));
		}

		public void StoreValues(System.Collections.Generic.List<string> properties, int databaseID, string dimension, string property)
		{
			var database = Databases.GetByID(databaseID);
			Cache.Store(DatabasePropertyValuesCacheKey(databaseID, dimension, property), properties, StoragePolicy, DbVersion(database.Name));
		}

		private static string DatabasePropertyValuesCacheKey(int databaseID, string dimension, string property)
		{
			return $"{databaseID}:{dimension}:{property}";
		}

		private string DbVersion(string databaseName)
		{
			return DatabaseMetadataCache.GetOrGenerateValue(databaseName).LastModifiedOpaque;
		}
	}

	public class DatabaseSizeCache : IDatabaseSizeCache
	{
		private const string DATE_FORMAT = "yyyyMMddHHmmss";

		/// <summary>
		/// Entries expire after 12 hours without access, matching DatabaseMetadataCache.
		/// </summary>
		private StoragePolicy StoragePolicy { get; } = new StoragePolicy()
		{
			RegionName = nameof(DatabaseSizeCache),
			SlidingExpiry = System.TimeSpan.FromHours(12),
		};

		public DatabaseSizeCache(ICacheCore cache, IDatabaseMetadataCache dbMetadataCache, string masterSqlConnectionString)
		{
			Cache = cache;
			DatabaseMetadataCache = dbMetadataCache;
			MasterSqlConnectionString = masterSqlConnectionString;
		}

		private ICacheCore Cache { get; }
		private IDatabaseMetadataCache DatabaseMetadataCache { get; }
		private string MasterSqlConnectionString { get; }

		/// <summary>
		/// Returns null on any failure. This includes a missing database, and also metadata without
		/// a LastBuilt value, where LastBuilt's .Value throws and the catch swallows it.
		/// </summary>
		public decimal? GetOrGenerateValue(string databaseName)
		{
			try
			{
				using (var sqlConnection = new System.Data.SqlClient.SqlConnection(MasterSqlConnectionString))
				{
					if (!sqlConnection.DatabaseExists(databaseName))
					{
						throw new System.Exception("Database does not exist.");
					}

					// The version is the last build time, so size is re-measured only after a
					// rebuild or once the entry expires. Post-build changes do not affect it.
					return Cache.RetrieveOrGenerateValue(databaseName, () => GenerateValue(databaseName, sqlConnection), LastBuilt(databaseName), policy: StoragePolicy);
				}
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// DB_ID() refers to the connection's current database, so the connection is switched to
		/// the target first and restored afterwards. Restoring it lets the caller's connection keep
		/// its starting database.
		/// </summary>
		private static decimal? GenerateValue(string databaseName, System.Data.SqlClient.SqlConnection sqlConnection)
		{
			decimal? dbSize = null;
			var dbStartedOn = sqlConnection.Database;
			if (dbStartedOn != databaseName)
			{
				sqlConnection.ChangeDatabase(databaseName);
			}

			try
			{
				// size counts 8 KB pages, so multiplying by 8 and dividing by 1024 gives
				// megabytes. For example, 2560 pages become 20.00.
				dbSize = sqlConnection.List<decimal>("SELECT CAST(SUM(size) * 8. / 1024 AS DECIMAL(8,2)) FROM sys.master_files WITH(NOWAIT) WHERE database_id = DB_ID()")[0];
			}
			catch (System.Exception)
			{
				// A failed size query produces 0 rather than null, so the caller caches 0 under
				// the current version.
				decimal zero = default(decimal);
				dbSize = zero;
			}
			if (dbStartedOn != databaseName)
			{
				sqlConnection.ChangeDatabase(dbStartedOn);
			}

			return dbSize;
		}

		private string LastBuilt(string databaseName)
		{
			return DatabaseMetadataCache.GetOrGenerateValue(databaseName).LastBuilt.Value.ToString(DATE_FORMAT);
		}
	}

	public class QueryResultCache
	{
		/// <summary>
		/// Results expire after one hour without access, much sooner than the metadata caches.
		/// </summary>
		private StoragePolicy StoragePolicy { get; } = new StoragePolicy()
		{
			RegionName = nameof(QueryResultCache),
			MinRetainedInRegion = 1,
			SlidingExpiry = System.TimeSpan.FromHours(1),
		};

		public QueryResultCache(ICache cache, IDatabaseMetadataCache dbMetadataCache, IDatabaseRepository dbRepo)
		{
			Cache = cache;
			DatabaseMetadataCache = dbMetadataCache;
			Databases = dbRepo;
		}

		private ICacheCore Cache { get; }
		private IDatabaseMetadataCache DatabaseMetadataCache { get; }
		private IDatabaseRepository Databases { get; }

		/// <summary>
		/// This clears the whole region, dropping cached results for every database and user in
		/// this store.
		/// </summary>
		public void Clear() => Cache.ClearRegion(StoragePolicy.RegionName);

		/// <summary>
		/// runQuery is invoked only when the cache decides to generate. The version comes from
		/// LastModifiedOpaque, and the null-conditional passes null if the metadata lookup returns
		/// null.
		/// </summary>
		public Dorlavex.Query.QueryResult GetOrGenerateValue(QueryXml queryXml, int databaseID, string runAsUsername, System.Func<Dorlavex.Query.QueryResult> runQuery, CachePolicy cachePolicy = CachePolicy.ReturnCacheThenEagerlyLookup)
		{
			var database = Databases.GetByID(databaseID);
			var databaseMetadata = DatabaseMetadataCache.GetOrGenerateValue(database.Name);

			return Cache.RetrieveOrGenerateValue(GenerateCacheKey(queryXml, databaseID, runAsUsername), runQuery, databaseMetadata?.LastModifiedOpaque, false, cachePolicy, StoragePolicy);
		}

		private static string GenerateCacheKey(QueryXml queryXml, int databaseID, string runAsUsername)
		{
			// The database ID and username are folded into the hash, so the same query XML run by
			// two users, or against two databases, is cached separately.
			return queryXml.MD5(databaseID, runAsUsername);
		}
	}
	public class UserDatabaseMetadataCache
	{
		private const string DATE_FORMAT = "yyyyMMddHHmmss";
		

		private StoragePolicy StoragePolicy { get; } = new StoragePolicy()
		{
			RegionName = nameof(UserDatabaseMetadataCache),
			SlidingExpiry = System.TimeSpan.FromHours(12),
		};

		public UserDatabaseMetadataCache(Cache cache, string masterSqlConnectionString, IDatabaseMetadataCache dbMetadataCache, Dorlavex.FS.IStatementsService statementsService, Dorlavex.FS.IBudgetMappingsService budgetMappingsService, Dorlavex.FS.IStatementLayoutsService statementLayoutsService)
		{
			Cache = cache;
			MasterSqlConnectionString = masterSqlConnectionString;
			DatabaseMetadataCache = dbMetadataCache;
			StatementsService = statementsService;
			BudgetMappingsService = budgetMappingsService;
			StatementLayoutsService = statementLayoutsService;
		}

		public string MasterSqlConnectionString { get; }
		private ICacheCore Cache { get; }
		private IDatabaseMetadataCache DatabaseMetadataCache { get; }
		private Dorlavex.FS.IStatementsService StatementsService { get; }
		private Dorlavex.FS.IBudgetMappingsService BudgetMappingsService { get; }
		private Dorlavex.FS.IStatementLayoutsService StatementLayoutsService { get; }
		
		/// <summary>
		/// Any failure, including one thrown while building the version, returns the unavailable
		/// metadata for this database ID instead of throwing.
		/// </summary>
		public UserDatabaseMetadata GetOrGenerateValue(UserDatabase userDatabase)
		{
			try
			{
				var databaseMetadata = DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);

				// The key joins database and user, for example database 12 and user 7 give "12_7".
				// Each user therefore keeps separate metadata per database.
				return Cache.RetrieveOrGenerateValue(CacheKey(userDatabase.DatabaseID, userDatabase.UserID), () =>
				{
					return new UserDatabaseMetadata(userDatabase, databaseMetadata, userDatabase.User.GetUserDate(), StatementsService, BudgetMappingsService, StatementLayoutsService);
				}, 
				TimeDbLastModified(userDatabase, databaseMetadata),
				policy: StoragePolicy);
			}
			catch (System.Exception)
			{
				return UserDatabaseMetadata.UnavailableDatabase(userDatabase.DatabaseID);
			}
		}

		/// <summary>
		/// The version is the latest of three times: the database build, the user-database record's
		/// ModifiedOn, and the post-build option. Editing the user-database record alone is enough
		/// to invalidate the entry. When LastBuilt is null the first comparison is false, so
		/// ModifiedOn is used.
		/// </summary>
		private static string TimeDbLastModified(UserDatabase userDatabase, DatabaseMetadata databaseMetadata)
		{
			var lastBuilt = databaseMetadata.LastBuilt;
			var userDatabaseModifiedOn = userDatabase.ModifiedOn;
			var dbPostBuildModifiedOn = GetPostBuildModifiedOn(databaseMetadata);

			var lastRebuild = (lastBuilt > userDatabaseModifiedOn) ? lastBuilt.Value : userDatabaseModifiedOn;

			if (dbPostBuildModifiedOn > lastRebuild) lastRebuild = dbPostBuildModifiedOn.Value;

			return lastRebuild.ToString(DATE_FORMAT);
		}

		private static string CacheKey(int databaseID, int userID)
		{
			return $"{databaseID}_{userID}";
		}

		/// <summary>
		/// This removes only the one user's entry for one database. Other users and databases keep
		/// theirs.
		/// </summary>
		public void Clear(int databaseID, int userID)
		{
			Cache.Remove(CacheKey(databaseID, userID), StoragePolicy);
		}

		/// <summary>
		/// Reads the post-build time from the already-loaded metadata options rather than querying
		/// the database. If the key is absent, TryGetValue leaves the default value, and that is
		/// what the converter receives.
		/// </summary>
		private static System.DateTime? GetPostBuildModifiedOn(DatabaseMetadata databaseMetadata)
		{
			databaseMetadata.Options.TryGetValue("PostBuildModifiedOn", out var postBuildModifiedOn);

			return Dorlavex.Database.Options.DatabasePostBuildModifiedOnFacade.ConvertValueToNullableDateTime(postBuildModifiedOn);
		}
	}

	public class UserImportDataCache
	{
		/// <summary>
		/// A single fixed key means each StoreData replaces the table stored before it in this
		/// region.
		/// </summary>
		private const string CacheKey = "UserImportDataCache";

		public UserImportDataCache(ICacheCore cache)
		{
			Cache = cache;
		}

		private ICacheCore Cache { get; }

		private StoragePolicy StoragePolicy = new StoragePolicy()
		{
			RegionName = nameof(UserImportDataCache),
			MinRetainedInRegion = 1,
		};

		public DataTable RetrieveData()
		{
			return Cache.Retrieve<DataTable>(CacheKey, policy: StoragePolicy);
		}

		public void StoreData(DataTable data)
		{
			Cache.Store(CacheKey, data, StoragePolicy);
		}
	}
}
