/*
 * Creates or upgrades an organisation's four SQL databases (master, CRM, sync and rebates) on one
 * server, creating a SQL login first when the organisation has none. Handle fills any blank login
 * and database names on the passed organisation entity, so the caller sees those values
 * afterwards, then runs the master-plus-CRM, sync and rebates work as three parallel tasks. Each
 * helper checks connectivity itself, logs failures through CloudContext.LogException under the
 * UPGRADE component and returns false rather than throwing. Handle reports success only when every
 * helper returned true, and the time taken by each database step goes to the class's NLog logger.
 */
using Dorlavex.Cloud.Constants;
using CQS = Shared.CQS;
using SQL = Shared.Sql.Sql;
using Database = Shared.Sql.Database;
using NLog;
using System.Diagnostics;
using System.Data.SqlClient;
using Dorlavex.Master;
using System.Threading.Tasks;
using Shared.Exceptions;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    internal class CreateOrUpgradeDatabasesHandler : CQS.IQueryHandler<CreateOrUpgradeDatabasesQuery, bool>
    {
        /// <summary>
        /// Shared by all instances and by the parallel tasks; it carries only the timing messages,
        /// while failures go to CloudContext's log.
        /// </summary>
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A null context is rejected here rather than surfacing later as a NullReferenceException
        /// inside a background task.
        /// </summary>
        public CreateOrUpgradeDatabasesHandler(CloudContext cloudContext)
        {
            CloudContext = cloudContext ?? throw new System.ArgumentNullException(nameof(cloudContext));
        }

        private CloudContext CloudContext { get; }

        /// <summary>
        /// Returns false at once, before any database step runs, when the server cannot be reached
        /// or the SQL user cannot be created; otherwise the result combines the outcomes of the
        /// three parallel tasks.
        /// </summary>
        public bool Handle(CreateOrUpgradeDatabasesQuery query)
        {
            // The prefix comes from the cloud settings and feeds both the generated login name and
            // every generated database name, so all names for one subdomain share it.
            var OrganisationSQLPrefix = SQL.GetOrganisationSqlPrefix(CloudContext.Settings);
            // Connectivity is checked before user creation; when it fails, a
            // DatabaseAccessException with no database name is logged rather than thrown.
            if (Shared.Helpers.SqlHelpers.CanConnectToServer(
                query.ConnectionString))
            {
                try
                {
                    //Create a user for the organisation if one hasn't been provided
                    if (string.IsNullOrWhiteSpace(query.Entity.UserName))
                    {
                        // Login name and password are assigned to the entity before CreateUser
                        // runs, and every later GrantUserAccess call grants access to this
                        // UserName.
                        query.Entity.UserName = SQL.GenerateSQLLoginName(query.Entity.Subdomain, OrganisationSQLPrefix);
                        // The length is the 32 set by GENERATED_SQL_PASSWORD_LENGTH.
                        query.Entity.Password = Shared.PasswordGenerator.PasswordGenerator.GenerateSQLPassword(CloudConstants.GENERATED_SQL_PASSWORD_LENGTH);
                        SQL.CreateUser(query.ConnectionString, query.Entity.UserName, query.Entity.Password);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from name generation or CreateUser is logged with the
                    // subdomain and ends the whole operation, so no database step runs.
                    CloudContext.LogException(ex, detail: "Exception creating SQL user.", component: CloudConstants.UPGRADE, subdomain: query.Entity.Subdomain);
                    return false;
                }
            }
            else
            {
                CloudContext.LogException(
                    exception: new DatabaseAccessException((string)null),
                    detail: "Exception creating SQL user.",
                    component: CloudConstants.UPGRADE,
                    subdomain: query.Entity.Subdomain);
                return false;
            }

            // Each database name is generated only when blank, so an existing organisation keeps
            // its stored names on upgrade; for a new one each name derives from subdomain, prefix
            // and one of the suffixes Master, CRM, Sync or Rebates.
            if (string.IsNullOrWhiteSpace(query.Entity.MasterDatabase))
            {
                query.Entity.MasterDatabase = SQL.GenerateDatabaseName(query.Entity.Subdomain, OrganisationSQLPrefix, CloudConstants.MASTER_SUFFIX);
            }

            if (string.IsNullOrWhiteSpace(query.Entity.CRMDatabase))
            {
                query.Entity.CRMDatabase = SQL.GenerateDatabaseName(query.Entity.Subdomain, OrganisationSQLPrefix, CloudConstants.CRM_SUFFIX);
            }

            if (string.IsNullOrWhiteSpace(query.Entity.SyncDatabase))
            {
                query.Entity.SyncDatabase = SQL.GenerateDatabaseName(query.Entity.Subdomain, OrganisationSQLPrefix, CloudConstants.SYNC_SUFFIX);
            }

            if (string.IsNullOrWhiteSpace(query.Entity.RebatesDatabase))
            {
                query.Entity.RebatesDatabase = SQL.GenerateDatabaseName(query.Entity.Subdomain, OrganisationSQLPrefix, CloudConstants.REBATES_SUFFIX);
            }

            // All names must be set before the tasks start, because the tasks share query.Entity
            // and read its fields, and the CRM and rebates steps are also given MasterDatabase.
            var masterAndCrmTask = Task.Factory.StartNew(() =>
            {
                // Master runs before CRM in the same task because CRM creation is passed the
                // master database name; the non-short-circuit & makes CRM run even when master
                // failed, and the task yields true only if both succeeded.
                return CreateOrUpgradeMasterDatabase(query.ConnectionString, query.Entity) & CreateOrUpgradeCRMDatabase(query.ConnectionString, query.Entity);
            });

            // Sync and rebates do not wait for the master step; the rebates step receives
            // MasterDatabase only as a name.
            var syncTask = Task.Factory.StartNew(() =>
            {
                return CreateOrUpgradeSyncDatabase(query.ConnectionString, query.Entity);
            });

            var rebatesTask = Task.Factory.StartNew(() =>
            {
                return CreateOrUpgradeRebatesDatabase(query.ConnectionString, query.Entity);
            });

            // Blocks until all three tasks finish, so none is still running when the result is
            // returned; an exception escaping a task would be rethrown here wrapped in an
            // AggregateException.
            Task.WaitAll(masterAndCrmTask, syncTask, rebatesTask);

            // All three results must be true; for example master and CRM true, sync true and
            // rebates false gives false, and a false from either earlier task gives false whatever
            // the rebates result.
            if (masterAndCrmTask.Result && syncTask.Result)
                return rebatesTask.Result;

            return false;
        }

        /// <summary>
        /// Creates or upgrades the CRM database, then grants the organisation login access to it;
        /// returns false after logging when the server is unreachable or either call throws.
        /// </summary>
        private bool CreateOrUpgradeCRMDatabase(string sqlConnectionString, Dorlavex.Cloud.Entities.Organisation entity)
        {
            // Started before the connectivity check, so the logged time includes that check and
            // covers failed attempts too.
            var crmOperation = Stopwatch.StartNew();

            var crmSuccess = true;
            // Re-checked here, separately from Handle; when unreachable, a DatabaseAccessException
            // naming the CRM database is logged instead.
            if (Shared.Helpers.SqlHelpers.CanConnectToServer(sqlConnectionString))
            {
                //Create CRM database.
                try
                {
                    //Create/Upgrade the database
                    CRM.CRMContext.CreateOrUpdateCRMDatabase(sqlConnectionString, entity.CRMDatabase, entity.MasterDatabase);

                    //Associate the user with the database
                    Database.GrantUserAccess(sqlConnectionString, entity.UserName, entity.CRMDatabase);
                }
                catch (System.Exception ex)
                {
                    // A failure in creation also skips the grant, since both calls share one try
                    // block.
                    CloudContext.LogException(ex, detail: "Exception creating or upgrading CRM database.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                    crmSuccess = false;
                }
            }
            else
            {
                CloudContext.LogException(
                    exception: new DatabaseAccessException(entity.CRMDatabase),
                    detail: "Exception creating or upgrading CRM database.",
                    component: CloudConstants.UPGRADE,
                    subdomain: entity.Subdomain);
                crmSuccess = false;
            }

            // Logged whether or not the step succeeded; the template's named holes receive the
            // database kind, organisation ID and elapsed time.
            s_logger.Info("Create/upgrade of {database.type} for Organisation with Id {organisation.id} done in {Elapsed}", "CRMDatabase", entity.ID, crmOperation.Elapsed);

            return crmSuccess;
        }

        /// <summary>
        /// Creates or upgrades the master database, grants the login access, then installs the
        /// query engine into it; a failure in any stage makes the result false, but the query
        /// engine stage is still attempted.
        /// </summary>
        private bool CreateOrUpgradeMasterDatabase(string sqlConnectionString, Entities.Organisation entity)
        {
            var masterOperation = Stopwatch.StartNew();

            var masterSuccess = true;
            if (Shared.Helpers.SqlHelpers.CanConnectToServer(sqlConnectionString))
            {
                try
                {
                    //Create Master Database
                    MasterContext.CreateOrUpdateMasterDatabase(sqlConnectionString, entity.MasterDatabase);

                    //Connect to the master database of the organisation and change the user.
                    Database.GrantUserAccess(sqlConnectionString, entity.UserName, entity.MasterDatabase);
                }
                catch (System.Exception ex)
                {
                    CloudContext.LogException(ex, detail: "Exception creating or upgrading master database.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                    masterSuccess = false;
                }
            }
            else
            {
                CloudContext.LogException(
                    exception: new DatabaseAccessException(entity.MasterDatabase),
                    detail: "Cannot create or update master database.",
                    component: CloudConstants.UPGRADE,
                    subdomain: entity.Subdomain);
                masterSuccess = false;
            }

            // Runs even when the creation stage above failed, so a reachable existing master
            // database still gets the query engine.
            try
            {
                //Install QueryEngine
                var builder = new SqlConnectionStringBuilder(sqlConnectionString);
                // Replaces the connection string's catalog with the organisation's master
                // database, leaving server and credentials as they were.
                builder.InitialCatalog = entity.MasterDatabase;
                var connectionString = builder.ConnectionString;
                // When this connection fails, for example because the database was never created,
                // a DatabaseAccessException is logged and the step is marked failed.
                if (Shared.Helpers.SqlHelpers.CanConnectToServer(connectionString))
                {
                    MasterContext.InstallQueryEngine(connectionString);
                }
                else
                {
                    CloudContext.LogException(
                        exception: new DatabaseAccessException(),
                        detail: "Could not install query engine.",
                        component: CloudConstants.UPGRADE,
                        subdomain: entity.Subdomain);
                    masterSuccess = false;
                }
            }
            catch (System.Exception ex)
            {
                CloudContext.LogException(ex, detail: "Exception installing query engine.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                masterSuccess = false;
            }

            s_logger.Info("Create/upgrade of {database.type} for Organisation with Id {organisation.id} done in {Elapsed}", "MasterDatabase", entity.ID, masterOperation.Elapsed);

            return masterSuccess;
        }

        /// <summary>
        /// Creates or upgrades the rebates database, then grants the login access and execute
        /// rights on one stored procedure; the grants run only when creation succeeded.
        /// </summary>
        private bool CreateOrUpgradeRebatesDatabase(string sqlConnectionString, Dorlavex.Cloud.Entities.Organisation entity)
        {

            var rebatesOperation = Stopwatch.StartNew();

            var rebatesSuccess = true;
            if (Shared.Helpers.SqlHelpers.CanConnectToServer(sqlConnectionString))
            {
                //Create Rebates database.
                try
                {
                    //Create/update the Rebates database.
                    Rebates.RebatesContext.CreateOrUpdateRebatesDatabase(sqlConnectionString, entity.RebatesDatabase, entity.MasterDatabase);
                }
                catch (System.Exception ex)
                {
                    CloudContext.LogException(ex, detail: "Exception creating or upgrading rebates database.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                    rebatesSuccess = false;
                }

                // Unlike the CRM and sync helpers, creation and grants sit in separate try blocks,
                // and this flag decides whether the grants are attempted.
                if (rebatesSuccess)
                {
                    try
                    {
                        //Associate the user with the Rebates database
                        Database.GrantUserAccess(sqlConnectionString, entity.UserName, entity.RebatesDatabase);

                        //SP to process rebates;
                        Database.GrantUserExcecuteStoredProcedure(sqlConnectionString, entity.UserName, entity.RebatesDatabase, "RBTPostSingleRebate");
                    }
                    catch (System.Exception ex)
                    {
                        CloudContext.LogException(ex, detail: "Exception creating or upgrading rebates database.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                        rebatesSuccess = false;
                    }
                }
            }
            else
            {
                CloudContext.LogException(
                    exception: new DatabaseAccessException(entity.RebatesDatabase),
                    detail: "Cannot create or update rebates database.",
                    component: CloudConstants.UPGRADE,
                    subdomain: entity.Subdomain);
                rebatesSuccess = false;
            }

            s_logger.Info("Create/upgrade of {database.type} for Organisation with Id {organisation.id} done in {Elapsed}", "RebatesDatabase", entity.ID, rebatesOperation.Elapsed);

            return rebatesSuccess;
        }

        /// <summary>
        /// Creates or upgrades the sync database and grants the login access to it, using the same
        /// check, log and return-false pattern as the CRM helper.
        /// </summary>
        private bool CreateOrUpgradeSyncDatabase(string sqlConnectionString, Dorlavex.Cloud.Entities.Organisation entity)
        {
            var syncOperation = Stopwatch.StartNew();

            var syncSuccess = true;
            if (Shared.Helpers.SqlHelpers.CanConnectToServer(sqlConnectionString))
            {
                //Create Sync Database
                try
                {
                    //Create/Update the Sync database
                    Master.MasterContext.CreateOrUpdateSyncDatabase(sqlConnectionString, entity.SyncDatabase);

                    //Associate the user with the database
                    Database.GrantUserAccess(sqlConnectionString, entity.UserName, entity.SyncDatabase);
                }
                catch (System.Exception ex)
                {
                    CloudContext.LogException(ex, detail: "Exception creating or upgrading sync database.", component: CloudConstants.UPGRADE, subdomain: entity.Subdomain);
                    syncSuccess = false;
                }
            }
            else
            {
                CloudContext.LogException(
                    exception: new DatabaseAccessException(entity.SyncDatabase),
                    detail: "Exception creating or upgrading sync database.",
                    component: CloudConstants.UPGRADE,
                    subdomain: entity.Subdomain);
                syncSuccess = false;
            }

            s_logger.Info("Create/upgrade of {database.type} for Organisation with Id {Organisation.id} done in {Elapsed}", "SyncDatabase", entity.ID, syncOperation.Elapsed);

            return syncSuccess;
        }
    }
}
