/*
 * Provisions the read-only SQL user used for queries. The user gets the organisation's core
 * databases plus the cube databases that both appear in the organisation's repository and exist on
 * the server. In the master database it also gains insert, update and delete on dbo.Query, and is
 * denied select on a fixed list of dbo tables. The user is built, applied through the server
 * facade, and its credentials are saved only when the built user requests it.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Shared.Sql;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.Installation.DbUsers
{
    public class QueryUserInstallationService
    {
        public QueryUserInstallationService(IOrganisationDatabases organisation,
            OrgSettingBasedCredentialStore orgSettingBasedCredentialStore,
            Contexts.IDatabaseRepository orgDatabaseRepository,
            IDbUserBuilderFactory dbUserBuilderFactory,
            IDbServerFacade dbServerFacade)
        {
            this.Organisation = organisation;
            this.OrgSettingBasedCredentialStore = orgSettingBasedCredentialStore;
            this.OrgDatabaseRepository = orgDatabaseRepository;
            this.DbUserBuilderFactory = dbUserBuilderFactory;
            this.DbServerFacade = dbServerFacade;
        }

        private IOrganisationDatabases Organisation { get; }
        private OrgSettingBasedCredentialStore OrgSettingBasedCredentialStore { get; }
        private Contexts.IDatabaseRepository OrgDatabaseRepository { get; }
        private IDbUserBuilderFactory DbUserBuilderFactory { get; }
        private IDbServerFacade DbServerFacade { get; }

        /// <summary>
        /// Master dbo tables that the query user may not select from despite its read-only role.
        /// The string literals convert implicitly to Identifier.
        /// </summary>
        private static Identifier[] TablesToDenySelect { get; } = {
            "AlertCache", "ConnectorParameter", "ConnectorUser", "Export",
            "LogAudit", "LogError", "LogQuery", "LogSecurity", "LogSubscription",
            "LogSync", "Parameter", "DorlavexConnectVersions",
            "Session", "WidgetValueCache"
        };

        public void CreateOrUpdateQueryUser()
        {
            var dbUser = this.DbUserBuilderFactory
                .GetDbUserBuilderFromOrgOrCreateNew(
                    "QuerySqlUserUsername",
                    "QuerySqlUserPassword",
                    loginNameSuffix: "queryuser")
                // Specify database level roles
                .ForDatabases(this.GetCoreDatabaseNames(this.Organisation))
                .ForDatabases(this.GetAvailableCubeNames())
                // Specify table level permissions
                .WithSpecificGrant(DmlMode.Insert, Organisation.MasterDatabase, "Query", "dbo")
                .WithSpecificGrant(DmlMode.Update, Organisation.MasterDatabase, "Query", "dbo")
                .WithSpecificGrant(DmlMode.Delete, Organisation.MasterDatabase, "Query", "dbo")
                .WithSpecificDenies(DmlMode.Select, Organisation.MasterDatabase, "dbo", TablesToDenySelect)
                // Assign role to build
                .AsReadOnlyUser()
                .Build();

            this.DbServerFacade.SetUp(dbUser);

            if (dbUser.ShouldSaveCredentials)
            {
                this.OrgSettingBasedCredentialStore.Save(
                    "QuerySqlUserUsername",
                    "QuerySqlUserPassword",
                    dbUser);
            }
        }

        /// <summary>
        /// Each name converts implicitly to Maybe, and Choose keeps only those with a value. An
        /// organisation with no rebates or CRM database therefore yields just the others.
        /// </summary>
        private IEnumerable<string> GetCoreDatabaseNames(IOrganisationDatabases organisation) 
            => new List<CSharpFunctionalExtensions.Maybe<string>>
            {
                organisation.MasterDatabase,
                organisation.SyncDatabase,
                organisation.RebatesDatabase,
                organisation.CRMDatabase
            }
            .Choose();

        private IEnumerable<string> GetAvailableCubeNames()
        {
            var orgCubes = this.OrgDatabaseRepository.GetAll_Mini(true).Select(d => d.Name);
            var databaseNames = this.DbServerFacade.GetAllDatabaseNames();
            // Intersect drops cube names with no matching database on the server and removes
            // duplicates. It uses default string equality, so the match is case-sensitive.
            return orgCubes.Intersect(databaseNames);
        }
    }
}
