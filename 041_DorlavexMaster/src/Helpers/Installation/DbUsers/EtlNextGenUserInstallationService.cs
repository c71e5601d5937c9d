/*
 * Provisions the SQL user that ETL processes use, which is a read-only user on the organisation's
 * sync database. The factory supplies a builder keyed by the org setting names for the username
 * and password. The database and role are set, the user is built and applied on the server through
 * the facade, and the credentials are stored only when the built user asks for it.
 */
using Dorlavex.Identity;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Installation.DbUsers
{
    public class EtlNextGenUserInstallationService
    {
        public EtlNextGenUserInstallationService(IOrganisationDatabases organisation,
            OrgSettingBasedCredentialStore orgSettingBasedCredentialStore,
            IDbUserBuilderFactory dbUserBuilderFactory,
            IDbServerFacade dbServerFacade)
        {
            this.Organisation = organisation;
            this.OrgSettingBasedCredentialStore = orgSettingBasedCredentialStore;
            this.DbUserBuilderFactory = dbUserBuilderFactory;
            this.DbServerFacade = dbServerFacade;
        }

        private IOrganisationDatabases Organisation { get; }
        private OrgSettingBasedCredentialStore OrgSettingBasedCredentialStore { get; }
        private IDbUserBuilderFactory DbUserBuilderFactory { get; }
        private IDbServerFacade DbServerFacade { get; }

        /// <summary>
        /// Creates or updates the ETL SQL User:<br/>
        /// * Tries to use an existing user as the base.<br/>
        /// * Reader role in the sync database
        /// </summary>
        public void CreateOrUpdateEtlNextGenUser()
        {
            var dbUser = this.DbUserBuilderFactory
                .GetDbUserBuilderFromOrgOrCreateNew(
                    "EtlSqlUserUsername",
                    "EtlSqlUserPassword",
                    loginNameSuffix: "etluser")
                // Specify database level roles
                .ForDatabases(new List<string>() { this.Organisation.SyncDatabase })
                // Assign role to build
                .AsReadOnlyUser()
                .Build();

            // Server setup runs before the credentials are saved, so nothing is stored if SetUp
            // throws.
            this.DbServerFacade.SetUp(dbUser);

            if (dbUser.ShouldSaveCredentials)
            {
                // The same two setting names passed to the factory above are used here, so both
                // calls refer to one pair of org settings.
                this.OrgSettingBasedCredentialStore.Save(
                    "EtlSqlUserUsername",
                    "EtlSqlUserPassword",
                    dbUser);
            }
        }
    }
}
