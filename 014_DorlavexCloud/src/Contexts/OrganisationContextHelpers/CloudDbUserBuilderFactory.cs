/*
 * Supplies the builder for an organisation's SQL login, reusing credentials already held in the
 * organisation's global settings or generating new ones. GetDbUserBuilderFromOrgOrCreateNew first
 * asks GetBuilderFromExistingOrgCredentials, which reads the login-name setting. Only when that
 * yields nothing does it build a login name from the subdomain and the cloud-wide SQL prefix, with
 * a random password. Only that newly generated pair is flagged as needing its credentials saved.
 */
using Dorlavex.Cloud.Constants;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.Installation;
using CSharpFunctionalExtensions;
using NLog;
using NLog.Fluent;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers
{
    internal class CloudDbUserBuilderFactory : IDbUserBuilderFactory
    {
        public CloudDbUserBuilderFactory(Subdomain subdomain, ISettingContext cloudSettingContext, IBaseSettingContext orgBaseSettingContext)
        {
            Subdomain = subdomain;
            CloudSettingContext = cloudSettingContext;
            OrgBaseSettingContext = orgBaseSettingContext;
        }

        private Subdomain Subdomain { get; }
        private ISettingContext CloudSettingContext { get; }
        private IBaseSettingContext OrgBaseSettingContext { get; }
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The lambda runs only when the lookup returns Maybe.None, so no name or password is
        /// generated, and nothing is logged, when settings already hold a login. For example, with
        /// prefix "org", subdomain "acme-co" and suffix "rw", the new login is "orgacmeco_rw".
        /// </summary>
        public DbUserBuilder GetDbUserBuilderFromOrgOrCreateNew(string loginNameSettingName, string loginPasswordSettingName, string loginNameSuffix)
        {
            string subdomainString = Subdomain.ToString();

            return GetBuilderFromExistingOrgCredentials(loginNameSettingName, loginPasswordSettingName)
                .GetValueOrDefault(() =>
                {
                    string prefix = SQL.GetOrganisationSqlPrefix(CloudSettingContext);
                    string sqlUser = SQL.GenerateSQLLoginName(subdomainString, prefix, loginNameSuffix);
                    string password = Shared.PasswordGenerator.PasswordGenerator.GenerateSQLPassword(CloudConstants.GENERATED_SQL_PASSWORD_LENGTH);

                    Logger.Info("Creating user {sqlUser} for organisation {organisation}.", sqlUser, subdomainString);

                    return new DbUserBuilder()
                        .ForLogin(sqlUser)
                        .WithPassword(password)
                        .RequiresSavingOfCredentials();
                });
        }

        private Maybe<DbUserBuilder> GetBuilderFromExistingOrgCredentials(string loginNameSettingName, string loginPasswordSettingName)
        {
            string subdomainString = Subdomain.ToString();
            // A null or empty login name counts as "not configured" and falls through to
            // Maybe.None.
            string existingLoginName = OrgBaseSettingContext.GetGlobalSettingValueOrDefault(loginNameSettingName);

            if (!string.IsNullOrEmpty(existingLoginName))
            {
                Logger.Info("User {sqlUser} is already configured for organisation {organisation}, using existing details.", existingLoginName, subdomainString);

                // The password setting is read as stored, and unlike the new-login path this
                // builder is not marked as requiring its credentials to be saved.
                return new DbUserBuilder()
                    .ForLogin(existingLoginName)
                    .WithPassword(OrgBaseSettingContext.GetGlobalSettingValueOrDefault(loginPasswordSettingName));
            }

            return Maybe.None;
        }
    }
}
