/*
 * Gives callers one object for the cloud database: the connection string, an Entity Framework
 * context, the current user, and lazily built sub-contexts (accounts, organisations, logs,
 * settings and others) that all share this instance. The constructor creates nothing that touches
 * the database. Each Lazy wires its dependencies by reading other Lazy-backed properties, so the
 * first read of Logs also builds Entities, the authorisation requestor and, when a user is set,
 * the current user entity. A caller either passes a username or calls Authenticate, which checks
 * the stored password and then calls SetUser. The logging methods write to NLog and to the
 * database log through Logs. Dispose releases the raw SqlConnection and the Entities context if
 * either was made.
 */
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;
using CSharpFunctionalExtensions;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Contexts.Authorisers;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Infrastructure;
using Dorlavex.Cloud.Infrastructure.Aws;
using Dorlavex.Cloud.Loggers.Unified;
using Dorlavex.Cloud.Models;
using Dorlavex.Cloud.Models.Users;
using Dorlavex.Master;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Licencing;
using Shared;
using Shared.App.Session;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Security;
using Shared.Sql;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Web;

namespace Dorlavex.Cloud
{
    using Log = Dorlavex.Cloud.Models.Log;
    using Organisation = Dorlavex.Cloud.Entities.Organisation;

    /// <summary>
    /// Holds one user and one connection at a time. Each Lazy keeps its value for the life of the
    /// instance, so SetUser only resets the current user entity and the profile-settings field.
    /// </summary>
    public class CloudContext : IDisposable
    {
        /// <summary>
        /// Static, so all instances share it. LogAudit, LogException and LogError write to it
        /// before they write the database log.
        /// </summary>
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Entity Framework metadata for the CloudEntities model with no provider connection
        /// string. CreateCloudEntities adds ConnectionString as the provider part before it opens
        /// the context.
        /// </summary>
        public const string CLOUD_ENTITY_CONNECTION_STRING =
            "metadata=res://*/Entities.CloudEntities.csdl|res://*/Entities.CloudEntities.ssdl|res://*/Entities.CloudEntities.msl;" +
            "provider=System.Data.SqlClient";

        /// <summary>
        /// Created by the SqlConnection property and used here by AuthenticatorFactory. Dispose
        /// closes and disposes it.
        /// </summary>
        private SqlConnection _sqlConnection;

        public CloudContext(
            string cloudConnectionString,
            string username = null,
            ExternalConfiguration externalConfiguration = null,
            IAmazonSecurityTokenService securityTokenService = null
            )
        {
            // The supplied string passes through AlterConnectionString once, here. SqlConnection,
            // Entities and the log connection cache are all built from the stored result.
            ConnectionString = Shared.Sql.Sql.AlterConnectionString(cloudConnectionString);

            // A blank or null username leaves LazyCurrentUserEntity unset, so UserEntity and User
            // return null until Authenticate or SetUser runs.
            if (!String.IsNullOrWhiteSpace(username))
            {
                SetUser(username);
            }

            // Each Lazy below reads other properties only when its lambda first runs. The order of
            // these assignments therefore doesn't matter, as long as no value is forced before the
            // constructor finishes. UsernameProvider is assigned last but is read only inside
            // these lambdas.
            LazyEntities = new Lazy<CloudEntities>(CreateCloudEntities);
            LazyLicenceHelper = new Lazy<ILicenceHelper>(() => new LicenceHelper());
            LazyAccounts = new Lazy<AccountContext>(() => new AccountContext(this));
            LazyBuilds = new Lazy<BuildContext>(() => new BuildContext(this));
            LazyContacts = new Lazy<ContactContext>(() => new ContactContext(this));
            LazyDashboards = new Lazy<DashboardContext>(() => new DashboardContext(this));
            LazyDashboardUsages = new Lazy<DashboardUsageContext>(() => new DashboardUsageContext(this));
            LazyDatabases = new Lazy<DatabaseContext>(() => new DatabaseContext(this));
            LazyDatabaseUsages = new Lazy<DatabaseUsageContext>(() => new DatabaseUsageContext(this));
            LazyGroups = new Lazy<GroupContext>(() => new GroupContext(this));
            LazyLicences = new Lazy<LicenceContext>(() => new LicenceContext(this, LicenceHelper));
            // LogContext gets its own connection cache, built from ConnectionString and a fresh
            // connection factory, rather than this context's SqlConnection property.
            LazyLogs = new Lazy<LogContext>(
                () => new LogContext(
                    Entities,
                    CloudAuthorisationRequestor,
                    UsernameProvider,
                    new CloudSqlConnectionCache(
                        new ExplicitConnectionStringProvider(ConnectionString),
                        new WrappedSqlConnectionFactory()),
                    UnauthenticatedOrganisations,
                    OrganisationAuthoriser));
            LazyMetrics = new Lazy<MetricContext>(() => new MetricContext(this));
            LazyOrganisations = new Lazy<OrganisationContext>(
                () => new OrganisationContext(
                    this,
                    LicenceHelper,
                    UnauthenticatedOrganisations,
                    OrganisationAuthoriser,
                    OrganisationDnsContext,
                    externalConfiguration));

            // Resolves to Maybe.None when CreateDnsServiceFactory finds the configuration
            // incomplete. Otherwise it wraps the factory with the load balancer domain and the
            // URL_Template setting, and reading that setting builds Settings and touches the
            // database.
            LazyOrganisationDnsContext = new Lazy<Maybe<IOrganisationDnsContext>>(
                () =>
                {
                    return CreateDnsServiceFactory(externalConfiguration, securityTokenService)
                        .Map(dnsServiceFactory => (IOrganisationDnsContext) new OrganisationDnsContext(
                            dnsServiceFactory,
                            externalConfiguration?.LoadBalancerDomain,
                            Settings.URL_Template));
                });

            LazyNoAuthReadOnlyOrganisations = new Lazy<IUnauthenticatedOrganisationRepository>(
                () => new UnauthenticatedOrganisationRepository(Entities));

            LazyOrganisationAuthoriser = new Lazy<IOrganisationAuthoriser>(
                () => new OrganisationAuthoriser(
                    CloudAuthorisationRequestor,
                    UsernameProvider,
                    UnauthenticatedOrganisations));

            LazyProfiles = new Lazy<ProfileContext>(() => new ProfileContext(this));
            LazyProfileSettings = new Lazy<ProfileSettingContext>(() => new ProfileSettingContext(this));
            LazyRegions = new Lazy<RegionContext>(() => new RegionContext(this));
            LazySettings = new Lazy<SettingContext>(() => new SettingContext(Entities, CloudAuthorisationRequestor, Logs));
            LazySolutions = new Lazy<SolutionContext>(() => new SolutionContext(this));
            LazySqlServers = new Lazy<SqlServerContext>(() => new SqlServerContext(this));
            LazyUsers = new Lazy<UserContext>(() => new UserContext(this, UnauthenticatedUsers));
            LazyUnauthenticatedUsers = new Lazy<IUnauthenticatedUserContext>(
                () => new UnauthenticatedUserContext(Entities, UsernameProvider));
            // UserEntity is read once, when the requestor is first built, and handed to the cache.
            // With no user set, that value is null.
            LazyCloudAuthorisationRequestor = new Lazy<ICloudAuthorisationRequestor>(
                () => new CloudAuthorisationRequestor(
                    new ExplicitCloudUserProfileAndGroupsCache(
                        UserEntity)));

            // The delegate reads Username on every call, so anything holding this provider sees
            // later SetUser calls.
            UsernameProvider = new ExplicitLazyUsernameProvider(() => Username);
        }

        /// <summary>
        /// Errors while closing the raw connection are discarded, so the Entities context is still
        /// disposed afterwards.
        /// </summary>
        public void Dispose()
        {
            if (_sqlConnection != null)
            {
                try
                {
                    _sqlConnection.Close();
                    _sqlConnection.Dispose();
                }
                catch { }
            }

            // IsValueCreated is checked first because reading Entities would otherwise build a
            // context and open a database connection just to dispose it.
            if (LazyEntities.IsValueCreated && Entities != null)
                Entities.Dispose();
        }

        /// <summary>
        /// Throw a NotAuthenticatedException if the credentials are invalid.
        /// </summary>
        public void Authenticate(string username, string password)
        {
            // Blank credentials, an unknown username, an SSO-authenticated user and a wrong
            // password all raise the same message, so callers can't tell which check failed.
            if (String.IsNullOrWhiteSpace(username) || String.IsNullOrWhiteSpace(password))
            {
                throw new NotAuthenticatedException("INVALID_USERNAME_PASSWORD");
            }

            Entities.User user = UnauthenticatedUsers.FindEntityByUsername(username);
            if (user == null || user.IsSSOAuthenticated)
            {
                throw new NotAuthenticatedException("INVALID_USERNAME_PASSWORD");
            }

            // Check the password.
            if (!CheckStoredPassword(user, password))
            {
                throw new NotAuthenticatedException("INVALID_USERNAME_PASSWORD");
            }

            // Runs only after the password matched. SetUser normalises the name, so the stored
            // Username may differ in case and spacing from the argument.
            SetUser(username);

        }

        /// <summary>
        /// Returns a flag, whereas Authorise throws through ThrowIfUnauthorised. Both force the
        /// requestor and, when a user is set, the current user entity.
        /// </summary>
        public bool IsAuthorised(string profileSetting)
        {
            return LazyCloudAuthorisationRequestor.Value.IsAuthorised(profileSetting);
        }

        internal void Authorise(string profileSetting)
        {
            LazyCloudAuthorisationRequestor.Value.ThrowIfUnauthorised(profileSetting);
        }

        /// <summary>
        /// When HashScheme names a CredentialScheme member, only that authenticator is tried.
        /// Otherwise Bcrypt, Pbkdf2 and Original are tried in that order, and the first match wins.
        /// </summary>
        private bool CheckStoredPassword(Entities.User user, string password)
        {
            // Any authentication implementation that we've used previously is ok
            var authenticatorFactory = new AuthenticatorFactory(SqlConnection);

            // Check if hashscheme is in use
            if (user.HashScheme != null && Enum.IsDefined(typeof(CredentialScheme), user.HashScheme))
            {
                // Enum.IsDefined matches member names case-sensitively. HashScheme "Pbkdf2"
                // selects CredentialScheme.Pbkdf2, while "pbkdf2" is not defined and falls through
                // to the loop below.
                var scheme = (CredentialScheme)Enum.Parse(typeof(CredentialScheme), user.HashScheme);
                bool result = authenticatorFactory.GetAuthenticator(scheme).Authenticate(user, password);

                // Auth0Guid users keep their stored value. A successful check under any other
                // scheme re-stores the password through Users.SetPasswordNoAuth.
                if (result == true && scheme != CredentialScheme.Auth0Guid)
                {
                    Users.SetPasswordNoAuth(user.ID, password);
                }

                return result;
            }

            // Reached when HashScheme is null or isn't a member name. A user who matches none of
            // the three schemes gets false.
            foreach (var scheme in new[] {
                CredentialScheme.Bcrypt,
                CredentialScheme.Pbkdf2,
                CredentialScheme.Original})
            {
                if (authenticatorFactory.GetAuthenticator(scheme).Authenticate(user, password))
                {
                    if (scheme != CredentialScheme.Auth0Guid)
                        Users.SetPasswordNoAuth(user.ID, password);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The database to be accessed.
        /// </summary>
        public SqlConnection SqlConnection
        {
            // Created on first access but not opened here. The same instance is returned until
            // Dispose closes it.
            get
            {
                if (_sqlConnection == null)
                {
                    _sqlConnection = new SqlConnection(ConnectionString);
                }

                return _sqlConnection;
            }
        }

        internal string ConnectionString { get; }

        /// <summary>
        /// The context for Entity Framework.
        /// </summary>
        internal CloudEntities Entities => LazyEntities.Value;

        private Lazy<CloudEntities> LazyEntities { get; }

        /// <summary>
        /// The connection is opened before the context is returned, so Entity Framework leaves it
        /// open for the context's whole life instead of opening and closing it for each query.
        /// </summary>
        private CloudEntities CreateCloudEntities()
        {
            var entityConnectionStringBuilder = new EntityConnectionStringBuilder(CLOUD_ENTITY_CONNECTION_STRING)
            {
                ProviderConnectionString = ConnectionString
            };

            var cloudEntities = new CloudEntities(entityConnectionStringBuilder.ConnectionString, UsernameProvider);
            cloudEntities.Database.Connection.Open();
            return cloudEntities;
        }

        /// <summary>
        /// Provides all of our logging infrastructure.
        /// </summary>
        public UnifiedLoggerProvider UnifiedLoggerProvider => new UnifiedLoggerProvider(Logs);

        #region Internal Logging



        /// <summary>
        /// Log audit records, i.e. when a user changes something.
        /// </summary>
        public void LogAudit(string detail, string component = null, string subdomain = null)
        {
            // NLog is written first, so the event is recorded even if Logs.WriteAuditLog throws.
            // Each optional argument becomes an NLog property only when it isn't null.
            var logEvent = new NLog.LogEventInfo
            {
                Message = detail,
                Level = NLog.LogLevel.Info,
            };

            if (detail != null)
            {
                logEvent.Properties["detail"] = detail;
            }

            if (component != null)
            {
                logEvent.Properties["component"] = component;
            }

            if (subdomain != null)
            {
                logEvent.Properties["subdomain"] = subdomain;
            }

            Logger.Log(logEvent);

            Logs.WriteAuditLog(detail, component, subdomain);
        }

        public void LogMetric(string detail)
        {
            // Written only to the database log, not to NLog. The record carries no username,
            // subdomain or organisation, so it isn't tied to the current user.
            var log = new Log
            {
                Moment = DateTime.UtcNow,
                Username = "",
                Type = "METRICS",
                Detail = detail,
                OrganisationID = null,
                Subdomain = "",
                Component = "INTERNAL_ANALYTICS_METRICS"
            };

            Logs.Create(log);
        }

        /// <summary>
        /// Log exceptions.
        /// </summary>
        public Int32? LogException(Exception exception, string detail = null, string component = null,
            string subdomain = null, string username = null)
        {
            // The NLog event keeps the exception object. Its message falls back to "Exception
            // occurred" when detail is null.
            var logEvent = new NLog.LogEventInfo
            {
                Level = NLog.LogLevel.Error,
                Exception = exception,
                Message = detail ?? "Exception occurred"
            };

            if (detail != null)
            {
                logEvent.Properties["detail"] = detail;
            }

            if (component != null)
            {
                logEvent.Properties["component"] = component;
            }

            if (subdomain != null)
            {
                logEvent.Properties["subdomain"] = subdomain;
            }

            if (username != null)
            {
                logEvent.Properties["username"] = username;
            }


            Logger.Log(logEvent);

            // Everything that touches the database sits in this try. If the organisation lookup,
            // the message building or Logs.Create throws, the exception goes to exception.Log and
            // null is returned instead of an ID.
            try
            {
                // When no organisation is found for the subdomain, OrganisationID stays null.
                Organisation organisation = UnauthenticatedOrganisations.FindEntityBySubdomain(subdomain);
                int? organisationId = organisation == null ? (int?)null : organisation.ID;
                // Falls back from the username argument to the context's Username, then to an
                // empty string.
                string moderatedUsername = username ?? Username ?? "";

                // Parts are prepended, so the final order is detail, request URL, then exception
                // message, each starting on a new line. For example, detail "Save failed" during a
                // web request gives "Save failed", then the absolute URI, then the message.
                string detailWithContext = exception.GetMessage(true, true);
                if (HttpContext.Current != null)
                {
                    detailWithContext = HttpContext.Current.Request.Url.AbsoluteUri + Environment.NewLine + detailWithContext;
                }
                if (!String.IsNullOrWhiteSpace(detail))
                {
                    detailWithContext = detail + Environment.NewLine + detailWithContext;
                }

                var log = new Log
                {
                    Moment = DateTime.UtcNow,
                    Username = moderatedUsername,
                    Type = "EXCEPTION",
                    Detail = detailWithContext,
                    OrganisationID = organisationId,
                    Subdomain = subdomain,
                    Component = component
                };

                Logs.Create(log);

                // Returns the ID as read from the record after Logs.Create.
                return log.ID;
            }
            catch
            {
                exception.Log("Dorlavex", detail);
            }

            return null;
        }

        /// <summary>
        /// Log errors.
        /// </summary>
        public void LogError(string detail, string component = null, string subdomain = null,
            Exception exception = null)
        {
            // Unlike LogException, this NLog event carries no exception object. The exception text
            // reaches only the database record built below.
            var logEvent = new NLog.LogEventInfo
            {
                Message = detail,
                Level = NLog.LogLevel.Error,
            };

            if (detail != null)
            {
                logEvent.Properties["detail"] = detail;
            }

            if (component != null)
            {
                logEvent.Properties["component"] = component;
            }

            if (subdomain != null)
            {
                logEvent.Properties["subdomain"] = subdomain;
            }

            Logger.Log(logEvent);

            // With no exception the database detail is just detail. Otherwise the exception
            // message is appended on a new line.
            string errorDetail = exception == null ? detail :
                detail + Environment.NewLine + exception.GetMessage(false, true);

            Logs.WriteErrorLog(errorDetail, component, subdomain);
        }

        #endregion

        /// <summary>
        /// Substitutes the subdomain into {0} of the URL_Template setting. For example, template
        /// "{0}/home" with subdomain "acme" gives "acme/home". Returns null when the setting is
        /// blank.
        /// </summary>
        public string PublicDorlavexUrl(string subdomain)
        {
            var settingTemplate = Settings.URL_Template;
            if (!String.IsNullOrWhiteSpace(settingTemplate))
            {
                return String.Format(settingTemplate, subdomain);
            }
            return null;
        }

        /// <summary>
        /// Same rule as PublicDorlavexUrl, using Rebates_Url_Template.
        /// </summary>
        public string PublicRebatesUrl(string subdomain)
        {
            var settingTemplate = Settings.Rebates_Url_Template;
            if (!String.IsNullOrWhiteSpace(settingTemplate))
            {
                return String.Format(settingTemplate, subdomain);
            }
            return null;
        }

        /// <summary>
        /// The logged in user (if any).
        /// </summary>
        public Dorlavex.Cloud.Models.User User
        {
            // Builds a new model from UserEntity on every read. When a username is set but no
            // matching user exists, reading UserEntity throws NotFoundException instead of
            // returning null.
            get
            {
                if (UserEntity != null)
                {
                    return Users.CreateModelFromEntity(UserEntity);
                }

                return null;
            }
        }

        /// <summary>
        /// The entity for the current user (if any).
        /// </summary>
        internal Entities.User UserEntity => LazyCurrentUserEntity?.Value;

        /// <summary>
        /// Setting this directly, unlike calling SetUser, leaves the cached user entity and profile
        /// settings in place. UsernameProvider still sees the new value on its next call.
        /// </summary>
        internal string Username { get; set; }

        /// <summary>
        /// Reset to null by SetUser. No other code here assigns it.
        /// </summary>
        private List<Entities.ProfileSetting> _userProfileSettings { get; set; }

        /// <summary>
        /// Null until a username is given. Lazy&lt;T&gt; built from a factory caches an exception
        /// thrown by GetCurrentUserEntity, so a missing user keeps throwing until SetUser replaces
        /// this value.
        /// </summary>
        private Lazy<Entities.User> LazyCurrentUserEntity { get; set; }

        public void SetUser(string username)
        {
            // Trim and lower-casing normalise the name, so "  Admin " becomes "admin". A null
            // username throws here, which the constructor and Authenticate avoid with their blank
            // checks.
            Username = username.Trim().ToLower();

            // The entity isn't fetched here. The new Lazy loads it on the first read of
            // UserEntity.
            LazyCurrentUserEntity = new Lazy<Entities.User>(GetCurrentUserEntity);
            _userProfileSettings = null;
        }

        /// <summary>
        /// Throws NotAuthenticatedException for a blank Username and NotFoundException when no user
        /// row matches. The lookup goes through the unauthenticated user context, so it needs no
        /// current user.
        /// </summary>
        private Entities.User GetCurrentUserEntity()
        {
            if (string.IsNullOrWhiteSpace(Username))
                throw new NotAuthenticatedException();

            var userEntity = UnauthenticatedUsers.FindEntityByUsername(Username);
            if (userEntity == null)
                throw new NotFoundException(typeof(Models.User));

            return userEntity;
        }

        private Maybe<IDnsServiceFactory> CreateDnsServiceFactory(
            ExternalConfiguration configuration,
            IAmazonSecurityTokenService securityTokenService
        )
        {
            // A Route53 factory is returned only when the configuration, the token service,
            // RoleArn, HostedZoneId and LoadBalancerDomain are all present and non-blank. The
            // factory converts implicitly to Maybe. Any gap gives Maybe.None and leaves
            // OrganisationDnsContext empty.
            if (configuration != null
                && securityTokenService != null
                && !String.IsNullOrWhiteSpace(configuration.RoleArn)
                && !String.IsNullOrWhiteSpace(configuration.HostedZoneId)
                && !String.IsNullOrWhiteSpace(configuration.LoadBalancerDomain))
            {
                return new Route53DnsServiceFactory(securityTokenService, configuration, Logs, UsernameProvider);
            }

            return Maybe.None;
        }

        /// <summary>
        /// All CRUD functions must be exposed via these context properties.
        /// 
        /// Context objects allow us to add audit logging, apply user contexts, etc.
        /// </summary>
        public AccountContext Accounts => LazyAccounts.Value;
        /// <summary>
        /// Each property returns the value created on first access and reuses it for the life of
        /// this context. Most sub-contexts receive this instance, so they can reach the other
        /// contexts.
        /// </summary>
        public BuildContext Builds => LazyBuilds.Value;
        public ContactContext Contacts => LazyContacts.Value;
        public DashboardContext Dashboards => LazyDashboards.Value;
        public DashboardUsageContext DashboardUsages => LazyDashboardUsages.Value;
        public DatabaseContext Databases => LazyDatabases.Value;
        public DatabaseUsageContext DatabaseUsages => LazyDatabaseUsages.Value;
        public GroupContext Groups => LazyGroups.Value;
        public LicenceContext Licences => LazyLicences.Value;
        public LogContext Logs => LazyLogs.Value;
        public MetricContext Metrics => LazyMetrics.Value;
        /// <summary>
        /// Built over Entities alone, with no authorisation requestor. LogException, the
        /// organisation authoriser, LogContext and OrganisationContext use it for lookups.
        /// </summary>
        private IUnauthenticatedOrganisationRepository UnauthenticatedOrganisations =>
            LazyNoAuthReadOnlyOrganisations.Value;

        private IOrganisationAuthoriser OrganisationAuthoriser => LazyOrganisationAuthoriser.Value;
        public OrganisationContext Organisations => LazyOrganisations.Value;
        /// <summary>
        /// Maybe.None when the DNS configuration is incomplete, so callers must check for a value.
        /// </summary>
        public Maybe<IOrganisationDnsContext> OrganisationDnsContext => LazyOrganisationDnsContext.Value;
        public ProfileContext Profiles => LazyProfiles.Value;
        public ProfileSettingContext ProfileSettings => LazyProfileSettings.Value;
        public RegionContext Regions => LazyRegions.Value;
        /// <summary>
        /// SettingContext is built with Logs, so reading any setting also builds the log context
        /// and the authorisation requestor.
        /// </summary>
        public ISettingContext Settings => LazySettings.Value;

        public SolutionContext Solutions => LazySolutions.Value;
        public SqlServerContext SqlServers => LazySqlServers.Value;
        public UserContext Users => LazyUsers.Value;
        /// <summary>
        /// Backs Authenticate and GetCurrentUserEntity, which must find users before a current user
        /// exists.
        /// </summary>
        internal IUnauthenticatedUserContext UnauthenticatedUsers => LazyUnauthenticatedUsers.Value;

        private Lazy<AccountContext> LazyAccounts { get; }
        private Lazy<BuildContext> LazyBuilds { get; }
        private Lazy<ContactContext> LazyContacts { get; }
        private Lazy<DashboardContext> LazyDashboards { get; }
        private Lazy<DashboardUsageContext> LazyDashboardUsages { get; }
        private Lazy<DatabaseContext> LazyDatabases { get; }
        private Lazy<DatabaseUsageContext> LazyDatabaseUsages { get; }
        private Lazy<GroupContext> LazyGroups { get; }
        private Lazy<LicenceContext> LazyLicences { get; }
        private Lazy<LogContext> LazyLogs { get; }
        private Lazy<MetricContext> LazyMetrics { get; }
        private Lazy<IUnauthenticatedOrganisationRepository> LazyNoAuthReadOnlyOrganisations { get; }
        private Lazy<OrganisationContext> LazyOrganisations { get; }
        private Lazy<IOrganisationAuthoriser> LazyOrganisationAuthoriser { get; }
        private Lazy<Maybe<IOrganisationDnsContext>> LazyOrganisationDnsContext { get; }
        private Lazy<ProfileContext> LazyProfiles { get; }
        private Lazy<ProfileSettingContext> LazyProfileSettings { get; }
        private Lazy<RegionContext> LazyRegions { get; }
        private Lazy<SettingContext> LazySettings { get; }
        private Lazy<SolutionContext> LazySolutions { get; }
        private Lazy<SqlServerContext> LazySqlServers { get; }
        private Lazy<UserContext> LazyUsers { get; }
        private Lazy<IUnauthenticatedUserContext> LazyUnauthenticatedUsers { get; }
        private Lazy<ILicenceHelper> LazyLicenceHelper { get; }
        private Lazy<ICloudAuthorisationRequestor> LazyCloudAuthorisationRequestor { get; }
        private ILicenceHelper LicenceHelper => LazyLicenceHelper.Value;
        private ICloudAuthorisationRequestor CloudAuthorisationRequestor => LazyCloudAuthorisationRequestor.Value;
        /// <summary>
        /// Assigned last in the constructor. It reads Username through a delegate on every call.
        /// </summary>
        private IUsernameProvider UsernameProvider { get; }
    }
}
