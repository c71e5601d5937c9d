/*
 * Builds connections to the organisation's sync database, preferring a read-only query SQL login
 * taken from system settings. When both username and password are set, they replace the
 * credentials in the sync connection string. When either is missing, the caller's flag decides
 * between the full sync connection string and an exception.
 */
using System;
using System.Data.SqlClient;
using JetBrains.Annotations;
using Dorlavex.Identity;
using Dorlavex.Master.Repositories;
using Shared.App.Session;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Connections
{
    [PublicAPI]
    public class SyncQueryUserConnectionFactory : ISyncQueryUserConnectionFactory
    {
        private readonly IOrganisationProvider _organisationProvider;
        private readonly IWrappedSqlConnectionFactory _wrappedSqlConnectionFactory;
        private readonly ISystemSettingRepository _systemSettingRepository;

        public SyncQueryUserConnectionFactory(IOrganisationProvider organisationProvider,
                                              IWrappedSqlConnectionFactory wrappedSqlConnectionFactory,
                                              ISystemSettingRepository systemSettingRepository)
        {
            _organisationProvider = organisationProvider;
            _wrappedSqlConnectionFactory = wrappedSqlConnectionFactory;
            _systemSettingRepository = systemSettingRepository;
        }

        public IWrappedSqlConnection CreateSqlConnection(bool fallBackToFullConnection)
        {
            // The credentials are read from the settings repository on each call rather than being
            // held by the factory.
            var username = _systemSettingRepository.QuerySqlUser_Username;
            var password = _systemSettingRepository.QuerySqlUser_Password;

            // Null, empty or whitespace in either value counts as not configured. For example,
            // username "reader" with an empty password and fallBackToFullConnection false throws
            // InvalidOperationException. With the flag true, the unmodified SyncConnectionString
            // is used.
            var connectionString = string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password)
                                   ? fallBackToFullConnection
                                       ? _organisationProvider.Organisation.SyncConnectionString
                                       : throw new InvalidOperationException(NoQueryUserErrorMessage)
                                   : GetQueryUserConnectionString(username, password);

            return _wrappedSqlConnectionFactory.CreateSqlConnection(connectionString);
        }

        private string GetQueryUserConnectionString(string username, string password)
        {
            return new SqlConnectionStringBuilder(_organisationProvider.Organisation.SyncConnectionString)
            {
                UserID = username,
                Password = password,
                IntegratedSecurity = false
            }.ConnectionString;
        }

        /// <summary>
        /// The message names the two system settings that must both be filled in for the query
        /// login path.
        /// </summary>
        private string NoQueryUserErrorMessage => "No sync query (read only) SQL user configured. Check the system settings 'QuerySqlUserUsername' and 'QuerySqlUserPassword'.";
    }
}
