/*
 * Entity Framework context over the master database that also acts as a per-request service
 * object. Instance caches one opened context in HttpContext.Items, and takes its connection either
 * from Web.config or, when Cloudy.Is, from the organisation matched to the request subdomain.
 * Global settings are loaded once into a name-keyed cache that the indexer searches
 * case-insensitively; feature flags, password policy, SMTP, timeout and file locations all read
 * through it. The current User is resolved lazily from the request identity. It drives settings
 * overrides, editable-user scoping, dashboard deletion and the Administrator recorded on audit
 * rows. Audit, dashboard and setting changes are only staged until SaveChanges, whereas LogQuery,
 * LogSubscription and LogSync save at once and swallow failures, and LogError writes through a
 * separate SQL logger.
 */
namespace Dorlavex.Models.Master
{
    using Dorlavex.Cloud;
    using Dorlavex.Cloud.Models;
    using Dorlavex.Master.Helpers.Logging;
    using Dorlavex.Master.Connections;
    using Dorlavex.Master.Contexts;
    using Dorlavex.Master.Extensions;
    using Dorlavex.Master.Helpers;
    using Dorlavex.Master.Models;
    using Dorlavex.Master.Models.Users;
    using Dorlavex.MultiLingual.LanguageResources;
    using Dorlavex.QueryModels;
    using Shared.App.Session;
    using Shared.Cache;
    using Shared.Extensions;
    using Shared.Models;
    using Shared.PasswordGenerator;
    using Shared.Security;
    using Shared.Sql.Connection;
    using Shared.Web.Extensions;
    using Shared.Web.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Configuration;
    using Dorlavex.Identity;

    public class DorlavexMaster : DbContext
    {
        #region Readiness

        /// <summary>
        /// Per-context cache of readiness by database ID. Once an ID is present it is never
        /// recomputed, so a context keeps each database's first answer for its whole life.
        /// </summary>
        private readonly Dictionary<int, bool> _readyDatabases = new Dictionary<int, bool>();

        public bool DatabaseIsReady(Database database)
        {
            // Readiness is computed only on the first request for a given ID; after that the
            // answer comes from _readyDatabases.
            if (!_readyDatabases.ContainsKey(database.ID))
                UpdateDatabaseIsReady(database);

            return _readyDatabases[database.ID];
        }

        public List<int> ReadyDatabaseIDs()
        {
            // Loads every Database row and fills the cache for any not yet checked, so the result
            // covers all databases, not only those asked about before.
            foreach (var databaseID in Databases.ToList())
                if (!_readyDatabases.ContainsKey(databaseID.ID))
                    UpdateDatabaseIsReady(databaseID);

            // Only IDs whose cached value is true are returned; unready ones stay cached as false.
            return _readyDatabases.Where(kv => kv.Value).Select(kv => kv.Key).ToList();
        }

        private void UpdateDatabaseIsReady(Database database)
        {
            // A separate plain SQL connection to the master database, disposed when the block
            // ends.
            using (var mastercon = new WrappedSqlConnection(DorlavexMaster.SqlConnection()))
            {
                // The database's own readiness is recorded first and stands unless the current
                // user has a sub-database for it.
                _readyDatabases[database.ID] = database.IsReady(mastercon);

                User user = null;
                try
                {
                    user = this.User;
                }
                catch
                {
                    // this may not be set if we are processing a remote request (i.e. no user is logged in)
                }

                if (user != null)
                {
                    // At most one of the user's UserDatabases may match with a non-blank
                    // SubDatabase, because SingleOrDefault throws on two. When one exists, the
                    // sub-database's readiness replaces the result recorded above.
                    var sub = user.UserDatabases.SingleOrDefault(ud => ud.Database == database && string.IsNullOrWhiteSpace(ud.SubDatabase) == false);

                    if (sub != null)
                        try
                        {
                            _readyDatabases[database.ID] = Shared.Utilities.DorlavexDatabaseIsReady(mastercon, sub.SubDatabase);
                        }
                        catch (Exception)
                        {
                            // Any failure while checking the sub-database marks the database not
                            // ready instead of surfacing the error.
                            _readyDatabases[database.ID] = false;
                        }
                }
            }
        }

        #endregion


        /// <summary>
        /// Use MasterContext.AuthoriseSuperuser()
        /// </summary>
        [Obsolete("Use MasterContext.AuthoriseSuperuser()")]
        public bool CurrentUserIsDorlavex
        {
            // Needs a resolved User. Compares the trimmed, lower-cased username with the reserved
            // name, so " Dorlavex " matches.
            get { return User.Username.Trim().ToLower() == "dorlavex"; }
        }


        public bool IsCRMEnabled
        {
            // A missing, non-numeric, zero or negative LicenceCRMCount gives false; "5" gives
            // true.
            get { return int.TryParse(this["LicenceCRMCount"], out var count) && count > 0; }
        }

        public User User
        {
            get
            {
                // Resolved lazily from the request's identity name and cached in _User. With no
                // request or no matching row it stays null, and the lookup is tried again on the
                // next read. Outside a request a caller can assign User directly through the
                // setter.
                if (_User == null && HttpContext.Current != null && HttpContext.Current.User != null)
                    _User = Users.SingleOrDefault(u => u.Username == HttpContext.Current.User.Identity.Name);

                return _User;
            }
            set { _User = value; }
        }

        private User _User { get; set; }

        public bool IsUserCurrentUser(User user)
        {
            // Ignores case and surrounding spaces on both names; needs a resolved User.
            return User.Username.Trim().ToLower() == user.Username.Trim().ToLower();
        }

        public Dictionary<string, object> SettingsJson
        {
            get
            {
                // Builds the client-side settings payload; most entries are booleans from
                // IsSettingTrue. Keys must stay unique because Dictionary.Add throws on a repeated
                // key.
                var json = new Dictionary<string, object>();

                // A user-level value takes precedence and the global setting is the fallback; the
                // entry is null when neither exists.
                var chartRowLimit = (User?["ChartRowLimit"] ?? this["ChartRowLimit"]) as object;
                json.Add("chartRowLimit", chartRowLimit);

                var userID = User?.ID;
                // Link settings are either global (no UserID) or belong to the current user. With
                // no user only global ones match, because userID is then null.
                var externalLinks = Settings
                    .Where(s => s.Name.StartsWith("link:") && (s.UserID == null || s.UserID == userID));

                // The key is the text after the first colon, so "link:Help" becomes "Help". Two
                // matching settings with the same suffix make ToDictionary throw.
                json.Add("externalLinks",
                    externalLinks.ToDictionary(s => s.Name.Substring(s.Name.IndexOf(":") + 1), s => s.Value));

                json.Add("isCloud", Cloudy.Is);
                json.Add("isCrm", IsCRMEnabled);

                // Each flag below is true only when its setting reads "true" after trimming, in
                // any case; a missing setting gives false.
                json.Add("isExternalLinksEnabled", IsSettingTrue("ExternalLinks"));

                // Only check LIVE feature toggle settings

                // FS App
                json.Add("Feature_FSApp", IsSettingTrue("Feature_FSApp"));
                json.Add("Feature_FSCellCommentary", IsSettingTrue("Feature_FSCellCommentary"));
                json.Add("Feature_FSHybridStreams", IsSettingTrue("Feature_FSHybridStreams"));
                json.Add("Feature_FSHome", IsSettingTrue("Feature_FSHome"));
                json.Add("Feature_FSLevels", IsSettingTrue("Feature_FSLevels"));
                json.Add("Feature_FSRetainedEarnings", IsSettingTrue("Feature_FSRetainedEarnings"));
                json.Add("Feature_FSTrialBalance2", IsSettingTrue("Feature_FSTrialBalance2"));
                json.Add("Feature_FSWalkthroughs", IsSettingTrue("Feature_FSWalkthroughs"));
                json.Add("Feature_FSGroups", IsSettingTrue("Feature_FSGroups"));
                json.Add("Feature_FSInverseVariance", IsSettingTrue("Feature_FSInverseVariance"));

                // Text widgets
                json.Add("textWidgetsEnableHTML", IsSettingTrue("TextWidgetsEnableHTML"));

                // In App Campaign
                json.Add("isInAppCampaignEnabled", IsSettingTrue("Feature_InAppCampaign"));

                // Same user-then-global fallback as chartRowLimit.
                var tranCount = (User?["TranCount"] ?? this["TranCount"]) as object;
                json.Add("tranCount", tranCount);

                // ETL - Dorlavex Connect
                json.Add("Feature_ETL_EnableHideExportParameters",
                    IsSettingTrue("Feature_ETL_EnableHideExportParameters"));
                json.Add("Feature_ETL_EnableDorlavexConnect", IsSettingTrue("Feature_ETL_EnableDorlavexConnect"));

                json.Add("Feature_CoreGlobalNavigation", IsSettingTrue("Feature_CoreGlobalNavigation"));
                json.Add("Feature_CoreNewGenCharts", IsSettingTrue("Feature_CoreNewGenCharts"));
                json.Add("Feature_CoreDevNewGenCharts", IsSettingTrue("Feature_CoreDevNewGenCharts"));
                json.Add("Feature_NewNavigation", IsSettingTrue("Feature_NewNavigation"));
                json.Add("Feature_NewNavigationSwitch", IsSettingTrue("Feature_NewNavigationSwitch"));

                json.Add("Feature_NewAdminApp", IsSettingTrue("Feature_NewAdminApp"));
                json.Add("Feature_LegacyApiAuthN", IsSettingTrue("Feature_LegacyApiAuthN"));
                json.Add("Feature_ETL_ExcludeTrialBalance", IsSettingTrue("Feature_ETL_ExcludeTrialBalance"));
                json.Add("Feature_EnableDatabaseEditing", IsSettingTrue("Feature_EnableDatabaseEditing"));

                return json;
            }
        }

        /// <summary>
        /// Snapshot of global settings keyed by exact name. It is null until the first indexer read
        /// and is then reused for the life of the context, so changes saved elsewhere are not seen.
        /// </summary>
        private Dictionary<string, Setting> _settings { get; set; }

        /// <summary>
        /// Get or Set a setting in the master database.
        /// </summary>
        /// <param name="name">Case insensitive setting name.</param>
        /// <returns>The found setting value, otherwise null</returns>
        public string this[string name]
        {
            get
            {
                if (_settings != null)
                {
                    // Linear, case-insensitive scan of the cached names, so "smtpserver" finds
                    // "SMTPServer"; an unknown name returns null.
                    var key = _settings.Keys.FirstOrDefault(k => k.ToLower() == name.ToLower());

                    if (key == null)
                        return null;

                    var setting = _settings[key];

                    // Encrypted values are decrypted through the shared decryption cache, passing
                    // the name, stored value and salt; plain values are returned as stored.
                    return setting.IsEncrypted
                        ? RijndaelDecryptionCache.Instance().GetOrDecryptSetting(key, setting.Value, setting.Salt)
                        : setting.Value;
                }

                // First read on this context: the snapshot is loaded and the lookup runs once
                // more, this time taking the branch above because _settings is now set.
                initSettings();

                return this[name];
            }
            set
            {
                // Only the global row (no user, no database) is updated or created. The change is
                // staged on the context and reaches the database only when SaveChanges runs.
                var setting = Settings.SingleOrDefault(s =>
                    s.Name.ToLower() == name.ToLower() && s.UserID == null && s.DatabaseID == null);

                if (setting == null)
                {
                    setting = new Setting { Name = name };
                    Settings.Add(setting);
                }

                // Each write of an encrypted setting gets a fresh GUID salt, so the same password
                // stored twice yields different ciphertext.
                if (ShouldEncryptSetting(name))
                {
                    setting.Salt = Guid.NewGuid().ToString();
                    setting.IsEncrypted = true;
                    setting.Value = RijndaelManagedEncryption.EncryptRijndael(value: value, salt: setting.Salt);
                }
                else
                {
                    setting.Value = value;
                }

                // When we set settings new Setting object is created outside because above initSettings()
                // won't run because we are setting a value..
                if (_settings != null) _settings[name] = setting;
            }
        }

        public bool IsSettingTrue(string settingName)
        {
            // Missing or empty gives false. Otherwise only "true" after trimming and lower-casing
            // counts, so " TRUE " is true while "1" or "yes" is false.
            return !string.IsNullOrEmpty(this[settingName]) && this[settingName].Trim().ToLower() == "true";
        }

        private static bool ShouldEncryptSetting(string settingName)
        {
            // Only these two names, compared case-insensitively, are stored encrypted; all other
            // settings are written as plain text.
            return settingName.ToLower() == "SMTPPassword".ToLower() ||
                   settingName.ToLower() == "LDAPPassword".ToLower();
        }

        private void initSettings()
        {
            // Only rows with no UserID and no DatabaseID are loaded. Two global rows with exactly
            // the same name would make ToDictionary throw.
            _settings = Settings
                .Where(s => s.UserID == null && s.DatabaseID == null)
                .ToDictionary(s => s.Name, s => s);
        }


        /// <summary>
        /// Requires a server and a port, plus at least one of username or from address. A server
        /// and port with only a from address counts as available.
        /// </summary>
        public bool IsSMTPAvailable => !string.IsNullOrEmpty(this["SMTPServer"])
                                       && !string.IsNullOrEmpty(this["SMTPPort"])
                                       && (!string.IsNullOrEmpty(this["SMTPUsername"]) ||
                                           !string.IsNullOrEmpty(this["SMTPFromAddress"]));


        /// <summary>
        /// Runs once per AppDomain, before the first context is created.
        /// </summary>
        static DorlavexMaster()
        {
            // The tables come from the master database script (041 Sql/Sql.resx), never from Entity Framework.
            System.Data.Entity.Database.SetInitializer<DorlavexMaster>(null);
        }

        /// <summary>
        /// Falls back to the named connection-string form when Web.config has no DorlavexMaster
        /// entry.
        /// </summary>
        public DorlavexMaster()
            : this(WebConfigurationManager.ConnectionStrings["DorlavexMaster"]?.ConnectionString ?? "name=DorlavexMaster")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // All entity mappings are delegated to DorlavexMasterModel.Configure.
            DorlavexMasterModel.Configure(modelBuilder);
        }

        /// <summary>
        /// Each set is queried over the connection this context was built with. Rows added to or
        /// removed from a set are only staged until SaveChanges.
        /// </summary>
        public DbSet<AlertCache> AlertCaches { get; set; }
        public DbSet<CustomView> CustomViews { get; set; }
        public DbSet<Dashboard> Dashboards { get; set; }
        public DbSet<Database> Databases { get; set; }
        public DbSet<DefinedPeriod> DefinedPeriods { get; set; }
        public DbSet<Export> Exports { get; set; }
        public DbSet<ExportDatabase> ExportDatabases { get; set; }
        public DbSet<Favourite> Favourites { get; set; }
        public DbSet<Folder> Folders { get; set; }
        public DbSet<GeoCache> GeoCaches { get; set; }
        public DbSet<Line> Lines { get; set; }
        public DbSet<LogActivity> LogActivities { get; set; }
        public DbSet<LogAudit> LogAudits { get; set; }
        public DbSet<LogError> LogErrors { get; set; }
        public DbSet<LogQuery> LogQueries { get; set; }
        public DbSet<Offline> Offlines { get; set; }
        public DbSet<Parameter> Parameters { get; set; }
        public DbSet<Profile> Profiles { get; set; }
        public DbSet<ProfileSetting> ProfileSettings { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Subscribe> Subscribes { get; set; }
        public DbSet<UserDashboard> UserDashboards { get; set; }
        public DbSet<UserDatabase> UserDatabases { get; set; }
        public DbSet<UserFavourite> UserFavourites { get; set; }
        public DbSet<UserFolder> UserFolders { get; set; }
        public DbSet<UserMeasureFormatting> UserMeasureFormattings { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Widget> Widgets { get; set; }
        public DbSet<Version> Versions { get; set; }
        public DbSet<CustomPeriod> CustomPeriods { get; set; }
        public DbSet<CustomPeriodType> CustomPeriodTypes { get; set; }
        public DbSet<CustomChartType> CustomChartTypes { get; set; }
        public DbSet<LogBuild> LogBuilds { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<LogSync> LogSyncs { get; set; }
        public DbSet<LogRecent> LogRecents { get; set; }
        public DbSet<LogSubscription> LogSubscriptions { get; set; }
        public DbSet<DatabaseHistory> DatabaseHistories { get; set; }

        public DbSet<Solution> Solutions { get; set; }

        public DbSet<SolutionSource> SolutionSources { get; set; }

        public DbSet<DorlavexConnectRun> DorlavexConnectRuns { get; set; }
        public DbSet<DorlavexConnect> DorlavexConnects { get; set; }

        public DbSet<DorlavexConnectVersion> DorlavexConnectVersions { get; set; }

        public DbSet<ConnectorParameter> ConnectorParameters { get; set; }

        public DbSet<UserLoginAttempt> UserLoginAttempts { get; set; }

        /// <summary>
        /// Takes either the entity connection string Web.config holds (metadata=...;provider connection string=...) or a
        /// plain SQL connection string; the model is code-first (DorlavexMasterModel), so only the provider connection
        /// string is used.
        /// </summary>
        public DorlavexMaster(string connectionString)
            : base(Dorlavex.Master.Entities.MasterEntities.ProviderConnectionString(connectionString))
        {
            // Kept for the error logger: once the connection opens, its ConnectionString drops the password.
            ProviderConnectionString = Dorlavex.Master.Entities.MasterEntities.ProviderConnectionString(connectionString);
        }

        /// <summary>
        /// Used by the instance LogError overload, so errors are written to the same master
        /// database this context targets.
        /// </summary>
        private string ProviderConnectionString { get; }

        /// <summary>
        /// Set only by Instance, for a cloud organisation reached through a non-localhost
        /// subdomain; null in every other case.
        /// </summary>
        public string OrganisationName { get; private set; }

        public static DorlavexMaster Instance()
        {
            // Wraps the current request, so HttpContext.Current must be set.
            return Instance(new HttpContextWrapper(HttpContext.Current));
        }

        /// <summary>
        /// Use MasterContext.Instance(httpContext)
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public static DorlavexMaster Instance(HttpContextBase httpContext)
        {
            // One context per request. The first call builds and opens it; later calls in the same
            // request return that object, with its cached settings, user and readiness.
            if (httpContext.Items.Contains("DorlavexMaster"))
                return (DorlavexMaster)httpContext.Items["DorlavexMaster"];

            DorlavexMaster context;
            if (Cloudy.Is)
            {
                var subdomain = httpContext.Subdomain();

                // The localhost subdomain uses the Web.config connection even in cloud mode.
                if (subdomain == "localhost")
                {
                    context = new DorlavexMaster();
                }
                else
                {
                    // Starts from the Web.config entity string and swaps in the organisation's
                    // master connection, so each subdomain reaches its own master database. The
                    // organisation name is kept on the context.
                    var connection = EntityConnectionString();
                    var cloudK = Cloudy.GetOrganisation(subdomain);
                    connection.ProviderConnectionString = cloudK.MasterConnectionString;
                    context = new DorlavexMaster(connection.ToString()) { OrganisationName = cloudK.Name };
                }
            }
            else
            {
                context = new DorlavexMaster();
            }

            // The connection is opened before caching, so later queries in the request reuse the
            // open connection.
            context.Database.Connection.Open();

            httpContext.Items["DorlavexMaster"] = context;

            return context;
        }

        #region Password policy

        public bool HasPasswordPolicy
        {
            get
            {
                // True when any numeric rule is set or the username rule is on. With every setting
                // absent they all parse to 0 and false, so there is no policy;
                // PasswordMinimumLength "8" on its own makes this true.
                return PasswordMinimumLength +
                       PasswordMinimumNumberOfNumbers +
                       PasswordMinimumNumberOfSpecialCharacters +
                       PasswordMinimumNumberOfUpperCaseLetters > 0
                       || PasswordCannotBeUserName;
            }
        }

        public int PasswordMinimumLength
        {
            get
            {
                // A missing or non-integer setting means no minimum (0). The three properties
                // below follow the same rule.
                if (int.TryParse(this["PasswordMinimumLength"], out var number))
                    return number;

                return 0;
            }
        }

        public int PasswordMinimumNumberOfNumbers
        {
            get
            {
                if (int.TryParse(this["PasswordMinimumNumberOfNumbers"], out var number))
                    return number;

                return 0;
            }
        }

        public int PasswordMinimumNumberOfSpecialCharacters
        {
            get
            {
                if (int.TryParse(this["PasswordMinimumNumberOfSpecialCharacters"], out var number))
                    return number;

                return 0;
            }
        }

        public int PasswordMinimumNumberOfUpperCaseLetters
        {
            get
            {
                if (int.TryParse(this["PasswordMinimumNumberOfUpperCaseLetters"], out var number))
                    return number;

                return 0;
            }
        }

        public bool PasswordCannotBeUserName
        {
            get
            {
                // Accepts "true" or "false" in any case; anything else, including a missing
                // setting, gives false.
                if (bool.TryParse(this["PasswordCannotBeUserName"], out var boolean))
                    return boolean;

                return false;
            }
        }

        private static readonly Random random = new Random();

        // Generates a password based on the policy
        public string GeneratePassword()
        {
            // Each policy value is raised to a floor: at least one uppercase letter, one number
            // and one special character, and a length of at least 8. A minimum length of 6 becomes
            // 8 and 12 stays 12; a policy of 0 uppercase letters still asks for 1.
            return PasswordGenerator.Build()
                .MinUppercase(PasswordMinimumNumberOfUpperCaseLetters > 0 ? PasswordMinimumNumberOfUpperCaseLetters : 1)
                .MinNumbers(PasswordMinimumNumberOfNumbers > 0 ? PasswordMinimumNumberOfNumbers : 1)
                .MinSpecialCharacters(PasswordMinimumNumberOfSpecialCharacters > 0
                    ? PasswordMinimumNumberOfSpecialCharacters
                    : 1)
                .MinLength(PasswordMinimumLength > 7 ? PasswordMinimumLength : 8)
                .CustomerFacing()
                .UseSpecialCharacters()
                .Generate();
        }

        #endregion

        public static EntityConnectionStringBuilder GetEntityConnectionString()
        {
            // Keeps the Web.config metadata but points the provider connection at the master
            // database chosen by SqlConnectionString, which in cloud mode depends on the request
            // subdomain.
            var connectionString = EntityConnectionString();
            connectionString.ProviderConnectionString = SqlConnectionString().ToString();
            return connectionString;
        }

        public static bool IsConnected()
        {
            try
            {
                // Opens and immediately disposes a connection. Any failure, including no
                // organisation for the subdomain, yields false.
                using (var connection = SqlConnection())
                    connection.Open();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static SqlConnection SqlConnection()
        {
            // Returns a new, unopened connection that the caller must open and dispose.
            return new SqlConnection(SqlConnectionString().ToString());
        }

        public static SqlConnection SqlConnection(string database)
        {
            // Same server and credentials as the master connection, with Initial Catalog replaced
            // by the given database.
            return new SqlConnection(SqlConnectionString(database).ToString());
        }

        public static SqlConnectionStringBuilder SqlConnectionString()
        {
            // Cloud mode reads the request subdomain, so it needs a current HttpContext. A new
            // builder is returned on each call, so callers may change it freely.
            if (Cloudy.Is)
            {
                if (new HttpContextWrapper(HttpContext.Current).Subdomain().ToLower() == "localhost")
                {
                    return new SqlConnectionStringBuilder(EntityConnectionString().ProviderConnectionString);
                }

                var cloudK = Cloudy.GetOrganisation(new HttpContextWrapper(HttpContext.Current).Subdomain());
                if (cloudK == null)
                {
                    // An unknown subdomain is an error here; there is no fallback to Web.config.
                    throw new Exception("No organisation for subdomain.");
                }

                return new SqlConnectionStringBuilder(cloudK.MasterConnectionString);
            }

            return new SqlConnectionStringBuilder(EntityConnectionString().ProviderConnectionString);
        }

        public static SqlConnectionStringBuilder SqlConnectionString(string database)
        {
            var connectionString = SqlConnectionString();
            connectionString.InitialCatalog = database;
            return connectionString;
        }

        private static EntityConnectionStringBuilder EntityConnectionString()
        {
            // Unlike the parameterless constructor there is no fallback: a missing DorlavexMaster
            // entry in Web.config ends in a NullReferenceException.
            return new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings["DorlavexMaster"].ConnectionString);
        }

        /// <summary>
        /// Any non-empty LDAPConnectionString turns LDAP on.
        /// </summary>
        public bool IsLDAP => string.IsNullOrEmpty(this["LDAPConnectionString"]) == false;

        public bool EnhancedSamlSecurityOn => IsSettingTrue("SAMLForced");

        public int Timeout
        {
            get
            {
                // The master setting "timeout" overrides the appSettings value whenever it is
                // non-blank. With appSettings 30 and no setting the result is 30. With a setting
                // of "0" the result is 60, because the non-blank setting replaced the app value
                // and then failed the positive check.
                var timeoutString = ConfigurationManager.AppSettings["timeout"];

                if (string.IsNullOrWhiteSpace(this["timeout"]) == false)
                    timeoutString = this["timeout"];

                if (int.TryParse(timeoutString, out var timeout) && timeout > 0) return timeout;

                return 60;
            }
        }

        public List<string> AvailableDatabasesTitles
        {
            get
            {
                var results = new List<string>();

                // Connects to the server's master catalog in order to list all databases on the
                // same SQL Server instance.
                var connectionStringBuilder = SqlConnectionString();
                connectionStringBuilder.InitialCatalog = "master";

                using (var con = new SqlConnection(connectionStringBuilder.ToString()))
                {
                    // Each online database is tested on its own. A failure on one, such as no
                    // access or no Options row, is swallowed and that database is left out.
                    foreach (DataRow row in con.DataTable("SELECT name FROM [master].[sys].[databases] WHERE lower(state_desc) = 'online' ORDER BY name ASC").Rows)
                    {
                        try
                        {
                            // Doubling ] escapes the name inside the [ ] identifier quoting used
                            // by the queries below.
                            var quotedName = ((string)row["name"]).Replace("]", "]]");

                            // A database counts only when it has an object named Quanta.
                            if (
                                (bool)
                                    con.DataTable(
                                        "SELECT CASE WHEN EXISTS (SELECT * FROM [" +
                                        quotedName + "].[sys].[objects] WHERE name = 'Quanta') THEN CONVERT(BIT, 1) ELSE CONVERT(BIT, 0) END AS 'IsDorlavexDatabase'")
                                        .Rows[0][0])
                            {
                                var commandText = "SELECT Value FROM [" + quotedName +
                                                  "].[dbo].[Options] WHERE ID = 'DisplayName'";

                                var title = (string)con.DataTable(commandText).Rows[0][0];
                                // Entries have the form "name,title": a database Sales whose
                                // DisplayName is Sales Ledger gives "Sales,Sales Ledger".
                                results.Add((string)row[0] + "," + title);
                            }
                        }
                        catch
                        {
                            // The above query of data might fail
                        }
                    }
                }

                return results;
            }
        }

        public int DorlavexID
        {
            get
            {
                // Matches the reserved "dorlavex" user case-insensitively. SingleOrDefault throws
                // if more than one user matches.
                var dorlavexUser = Users.SingleOrDefault(u => u.Username.ToLower() == "dorlavex");
                if (dorlavexUser == null)
                    throw new Exception("There is no dorlavex user.");

                return dorlavexUser.ID;
            }
        }

        public static bool DatabaseExists(string name)
        {
            // Checks against the server of the current master connection.
            using (var con = SqlConnection())
                return con.DatabaseExists(name);
        }

        /// <summary>
        /// Use versions in UserContext
        /// </summary>
        /// <param name="dashboard"></param>
        /// <param name="user"></param>
        /// <param name="bookmarkContext"></param>
        public void DeleteDashboardForUser(Dashboard dashboard, IUserIdentifier user, IBookmarkContext bookmarkContext)
        {
            // delete if created/owned by user
            if (dashboard.OwnerID.HasValue && dashboard.OwnerID == user.ID)
            {
                // An owner cannot delete a dashboard that belongs to a solution; the exception
                // message carries the dashboard ID.
                if (dashboard.Solution != null)
                {
                    throw new Exception(string.Format(Language.Dashboard_IsPartOfASolution, dashboard.ID));
                }

                DeleteDashboard(dashboard, bookmarkContext);
            }
            else
            {
                // A non-owner only loses their own UserDashboards rows and bookmarks for this
                // dashboard; other users keep theirs.
                UserDashboards.RemoveRange(dashboard.UserDashboards.Where(ud => ud.UserID == user.ID));
                bookmarkContext.CleanupBookmarksForEntityAndUsers("Dashboard", dashboard.ID.ToString(), new[] { user.ID });

                // check if any other users still have userdashboards, or if the dashboard belongs to another user, or is in any folders
                if (dashboard.Owner == null && dashboard.Folders.Count == 0 && dashboard.UserDashboards.Count == 0 && dashboard.Solution == null)
                {
                    // The dashboard is deleted outright only when it has no owner, no folders, no
                    // remaining user links and no solution.
                    DeleteDashboard(dashboard, bookmarkContext);
                }
            }
        }

        public List<User> EditableUsersForUser()
        {
            IQueryable<User> editableUsers = null;

            // AllUsers grants everyone. Otherwise the group, territory and team permissions each
            // add the users who share the current user's non-blank value, combined with Union.
            if (User.CanAdminister("AllUsers"))
            {
                editableUsers = Users;
            }
            else
            {
                if (User.CanAdminister("UsersInSameGroup"))
                {
                    if (!string.IsNullOrWhiteSpace(User.GroupName))
                    {
                        var groupUsers = Users.Where(u => u.GroupName == User.GroupName);
                        editableUsers = editableUsers != null ? editableUsers.Union(groupUsers) : groupUsers;
                    }
                }

                if (User.CanAdminister("UsersInSameTerritory"))
                {
                    if (!string.IsNullOrWhiteSpace(User.Territory))
                    {
                        var territoryUsers = Users.Where(u => u.Territory == User.Territory);
                        editableUsers = editableUsers != null ? editableUsers.Union(territoryUsers) : territoryUsers;
                    }
                }

                if (User.CanAdminister("UsersInSameTeam"))
                {
                    if (!string.IsNullOrWhiteSpace(User.Team))
                    {
                        var teamUsers = Users.Where(u => u.Team == User.Team);
                        editableUsers = editableUsers != null ? editableUsers.Union(teamUsers) : teamUsers;
                    }
                }

                // With none of those permissions, or only blank group, territory and team values,
                // the result is empty.
                if (editableUsers == null)
                {
                    editableUsers = new List<User>().AsQueryable();
                }
            }

            // Anyone other than the reserved dorlavex user has that user hidden; DorlavexID throws
            // if that user does not exist.
            if (!CurrentUserIsDorlavex)
            {
                editableUsers = editableUsers.Where(u => u.ID != DorlavexID);
            }

            // The composed query runs only here.
            return editableUsers.ToList();
        }

        public string GetDynamicLogo()
        {
            try
            {
                // The user's DynamicLogoPath wins over the global one. Any failure, including a
                // null User, returns null instead of throwing.
                if (this["DynamicLogoPath"] != null || User["DynamicLogoPath"] != null)
                {
                    return ServerUtilities.EncodeDynamicLogo(User["DynamicLogoPath"] ?? this["DynamicLogoPath"],
                        HttpContext.Current);
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsEmailInUse(string email, User userWhoWantsToUseThisEmail)
        {
            // The caller's own row is excluded, so keeping one's current address is not a clash.
            // Stored emails are trimmed, but the given email is compared as passed.
            return Users.Any(u => u.Email != null && u.ID != userWhoWantsToUseThisEmail.ID && u.Email.Trim() == email);
        }

        public void PreFetchAllUserDashboards(int userID, bool includeComments = false, bool includeFolders = false)
        {
            // Runs the eager-loading query only for its side effect. The user, their own
            // dashboards, shared dashboards and folder dashboards become tracked by this context,
            // so later navigation access needs no extra queries. The result is discarded.
            var query = Users.Include("Dashboards").Include("UserDashboards.Dashboard")
                .Include("UserFolders.Folder.Dashboards");

            if (includeComments)
            {
                query = query.Include("Dashboards.Comments")
                    .Include("UserDashboards.Dashboard.Comments")
                    .Include("UserFolders.Folder.Dashboards.Comments");
            }

            if (includeFolders)
            {
                query = query.Include("Dashboards.Folders")
                    .Include("UserDashboards.Dashboard.Folders")
                    .Include("UserFolders.Folder.Dashboards.Folders");
            }

            query.SingleOrDefault(u => u.ID == userID);
        }

        public void PreFetchAllUserFavourites(UserId userID, bool includeComments = false, bool includeFolders = false)
        {
            // Same pattern as PreFetchAllUserDashboards, applied to favourites and keyed by
            // userID.Value.
            var query = Users.Include("Favourites").Include("UserFavourites.Favourite")
                .Include("UserFolders.Folder.Favourites");

            if (includeComments)
            {
                query = query.Include("Favourites.Comments")
                    .Include("UserFavourites.Favourite.Comments")
                    .Include("UserFolders.Folder.Favourites.Comments");
            }

            if (includeFolders)
            {
                query = query.Include("Favourites.Folders")
                    .Include("UserFavourites.Favourite.Folders")
                    .Include("UserFolders.Folder.Favourites.Folders");
            }

            query.SingleOrDefault(u => u.ID == userID.Value);
        }

        public void DeleteDashboard(Dashboard dashboard, IBookmarkContext bookmarkContext)
        {
            // Bookmarks are cleaned up first, and the audit row is added while the dashboard's
            // name and owner are still readable. The removal is only staged until SaveChanges.
            bookmarkContext.CleanupBookmarksForEntity("Dashboard", dashboard.ID.ToString());
            AddDashboardAuditLog("DASHBOARD", "DELETED", dashboard.Owner, dashboard);
            Dashboards.Remove(dashboard);
        }

        public void DeleteFavourite(Favourite favourite)
        {
            // Audit first, then the staged removal; nothing is written until SaveChanges.
            AddFavouriteAuditLog("FAVOURITE", "DELETED", favourite.Owner, favourite);
            Favourites.Remove(favourite);
        }

        /// <summary>
        /// Resolved once per context. The subdomain passed on the first call decides the cached
        /// path for every later call on this context.
        /// </summary>
        private string _syncFilesLocation { get; set; }

        /// <summary>
        /// Same caching rule as _syncFilesLocation, applied to temp files.
        /// </summary>
        private string _tempFilesLocation { get; set; }

        public string GetSyncFilesLocation(string subdomain = null)
        {
            // Environment variables in the configured path are expanded. CreateDirectory does
            // nothing to an existing folder and returns its full path.
            var location = Environment.ExpandEnvironmentVariables(this.SyncFilesPath(subdomain));

            return Directory.CreateDirectory(location).FullName;
        }

        public string GetTempFilesLocation(string subdomain, int userID, params string[] subdirectories)
        {
            // Layout is <temp>/User{id}/sub1/sub2. For example, user 42 with "exports" gives
            // <temp>/User42/exports, and the folders are created if absent.
            var location = Path.Combine(this.TempFilesPath(subdomain), $"User{userID}");
            foreach (var subdir in subdirectories)
                location = Path.Combine(location, subdir);

            return Directory.CreateDirectory(location).FullName;
        }

        public string GetTempFilesLocation(int userID, params string[] subdirectories)
        {
            return this.GetTempFilesLocation(null, userID, subdirectories);
        }

        private static string AddSubdomain(string path, string subdomain)
        {
            // A blank subdomain is taken from the current request.
            if (string.IsNullOrWhiteSpace(subdomain))
                subdomain = new HttpContextWrapper(HttpContext.Current).Subdomain();

            // Subdomain added to the end of the current base directory
            return Path.Combine(path, subdomain);
        }

        private string FilesPath(string location, string subdomain)
        {
            // A master setting SyncFilesLocation or TempFilesLocation wins and is used as given,
            // without the subdomain.
            var locationKey = location + "FilesLocation";
            var filesLocation = this[locationKey];

            if (!string.IsNullOrWhiteSpace(filesLocation)) return filesLocation;

            // In cloud mode the cloud-wide path gets the subdomain appended, as in
            // <sync>/<subdomain>; a blank cloud path yields null.
            if (Cloudy.Is)
            {
                var path = "";

                using (var cloud = Cloudy.GetCloudContext())
                {
                    path = location.Equals("Sync", StringComparison.InvariantCultureIgnoreCase)
                        ? cloud.Settings.Sync_Files_Location
                        : cloud.Settings.Temp_Files_Location;
                }

                return !String.IsNullOrWhiteSpace(path) ? AddSubdomain(path, subdomain) : null;
            }

            // Otherwise a Sync or Temp folder under the application's base directory is used.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, location);
        }

        private string SyncFilesPath(string subdomain)
        {
            if (_syncFilesLocation != null) return _syncFilesLocation;

            _syncFilesLocation = this.FilesPath("Sync", subdomain);

            // A missing location throws with the localized message.
            if (string.IsNullOrWhiteSpace(_syncFilesLocation)) throw new Exception(Language.NoValueDefinedForSyncFilesLocation);

            return _syncFilesLocation;
        }

        private string TempFilesPath(string subdomain)
        {
            if (_tempFilesLocation != null) return _tempFilesLocation;

            _tempFilesLocation = this.FilesPath("Temp", subdomain);

            if (string.IsNullOrWhiteSpace(_tempFilesLocation)) throw new Exception(Language.NoValueDefinedForTempFilesLocation);

            return _tempFilesLocation;
        }

        public void AddAuditLog(
            string changeType,
            string changeAction,
            IUserModel changedUser = null,
            IDatabaseModel database = null,
            string field = null,
            string oldValue = null,
            string newValue = null,
            IUserModel userMakingChange = null)
        {
            // Reduces the user and database models to their names and delegates to the string
            // overload.
            AddAuditLog(
                changeType,
                changeAction,
                changedUser?.Name,
                database?.DisplayName,
                field,
                oldValue,
                newValue,
                userMakingChange);
        }

        public void AddAuditLog(
            string changeType,
            string changeAction,
            string changedUserName = null,
            string databaseDisplayName = null,
            string field = null,
            string oldValue = null,
            string newValue = null,
            IUserModel userMakingChange = null)
        {
            // When at least one value is given and both are equal, nothing is logged. When both
            // are null, as for CREATED or DELETED events, the entry is always written.
            if (oldValue != null || newValue != null)
            {
                if (oldValue == newValue) return;
            }

            if (userMakingChange == null)
            {
                // Defaults to the current User; when there is no user either, Administrator is
                // left null.
                userMakingChange = this.User;
            }

            var entry = new LogAudit
            {
                Moment = DateTime.UtcNow,
                Administrator = userMakingChange?.Username.Trim(),
                Username = changedUserName?.Trim(),
                Type = changeType,
                Action = changeAction,
                Database = databaseDisplayName,
                Field = field,
                From = oldValue,
                To = newValue,
            };

            // Only staged; the caller's SaveChanges writes it.
            LogAudits.Add(entry);
        }


        public void AddDashboardAuditLog(
            string changeType,
            string changeAction,
            IUserModel changedUser = null,
            Dashboard targetedDashboard = null,
            IUserModel userMakingChange = null)
        {
            if (userMakingChange == null)
            {
                userMakingChange = this.User;
            }

            // The dashboard's name is stored in the Database column. Unlike AddAuditLog, no
            // old/new comparison can skip the entry.
            var entry = new LogAudit
            {
                Moment = DateTime.UtcNow,
                Administrator = userMakingChange?.Username.Trim(),
                Username = changedUser?.Username.Trim(),
                Type = changeType,
                Action = changeAction,
                Database = targetedDashboard?.Name,
            };

            LogAudits.Add(entry);
        }

        public void AddDatabaseCreateLog(IUserModel user, Database database)
        {
            // Database create and delete entries record the database's display name with no
            // changed user.
            AddAuditLog("DATABASE", "CREATED", null, database, null, null, null, user);
        }

        public void AddDatabaseDeleteLog(IUserModel user, Database database)
        {
            AddAuditLog("DATABASE", "DELETED", null, database, null, null, null, user);
        }

        public void AddFavouriteAuditLog(
            string changeType,
            string changeAction,
            IUserModel changedUser = null,
            Favourite targetedFavourite = null,
            IUserModel userMakingChange = null)
        {
            if (userMakingChange == null)
            {
                userMakingChange = this.User;
            }

            // The favourite's name goes into the Database column, as for dashboards.
            var entry = new LogAudit
            {
                Moment = DateTime.UtcNow,
                Administrator = userMakingChange?.Username.Trim(),
                Username = changedUser?.Username.Trim(),
                Type = changeType,
                Action = changeAction,
                Database = targetedFavourite?.Name,
            };

            LogAudits.Add(entry);
        }

        public void AddPasswordChangeLog(IUserModel changedUser, IUserModel userMakingChange = null)
        {
            // Logged with field Password and no values, so the equality check in AddAuditLog never
            // skips it and no password text is recorded.
            AddAuditLog("USER", "UPDATED", changedUser, null, "Password", null, null, userMakingChange);
        }

        public void AddPasswordExpiredLog(IUserModel changedUser, IUserModel userMakingChange = null)
        {
            AddAuditLog("USER", "EXPIRED", changedUser, null, "Password", null, null, userMakingChange);
        }

        public void AddEmailDetailsLog(IUserModel changedUser, IUserModel userMakingChange = null)
        {
            AddAuditLog("USER", "EMAILED DETAILS", changedUser, null, null, null, null, userMakingChange);
        }

        public void AddUserCreatedLog(IUserModel user)
        {
            AddAuditLog("USER", "CREATED", user);
        }

        public void AddUserDeletedLog(IUserModel user)
        {
            AddAuditLog("USER", "DELETED", user);
        }

        public void AddUserFieldUpdatedLog(IUserModel user, string fieldName, string oldValue, string newValue)
        {
            // Unchanged values are skipped before delegating; the bool overload below formats
            // values as True or False.
            if (oldValue == newValue)
                return;

            AddAuditLog("USER", "UPDATED", user, null, fieldName, oldValue, newValue);
        }

        public void AddUserFieldUpdatedLog(IUserModel user, string fieldName, bool oldValue, bool newValue)
        {
            AddUserFieldUpdatedLog(user, fieldName, oldValue.ToString(), newValue.ToString());
        }

        public static int LogError(string username, string type, string detail, string connectionString)
        {
            var url = "";
            var browser = "";

            // A null username is stored as empty.
            username = username ?? "";

            // Outside a request, the URL and browser stay empty strings.
            if (HttpContext.Current != null)
            {
                url = HttpContext.Current.Request.Url.ToString();
                browser = (HttpContext.Current.Request.Browser.Browser + " " + HttpContext.Current.Request.Browser.Version);
            }

            // A blank connection string falls back to the current master database.
            if (string.IsNullOrWhiteSpace(connectionString))
                connectionString = SqlConnectionString().ConnectionString;

            // Writes through its own SQL connection, independent of any changes pending on this
            // context.
            var logErrorLogger = new LogErrorLogger(new BoundSqlConnectionFactory(connectionString, new WrappedSqlConnectionFactory()), new ExplicitUsernameProvider(username), new SystemEventLogEntryWriter());

            // Returns the ID from the logger, or 0 when it returns none.
            return logErrorLogger.Log(detail, type, url, browser).GetValueOrDefault();
        }

        public int LogError(string username, string type, string detail)
        {
            // Targets the database this context was built for, rather than looking it up again
            // from the request.
            return LogError(username, type, detail, ProviderConnectionString);
        }

        public int LogException(string username, string type, Exception exception)
        {
            // CUSTOM ACTION errors keep the full exception text including the stack trace; all
            // other types use GetMessage.
            return LogError(username, type, type == "CUSTOM ACTION" ? exception.ToString() : exception.GetMessage(true, true));
        }

        public int LogQEError(string username, string type, Exception exception, string query)
        {
            // The query text is appended to the exception message after a separator.
            return LogError(username, type, exception.GetMessage(true, true) + ", <p><p> Query XML: " + query);
        }

        public void LogQuery(string type, IUserModel user, Database database, QueryXml queryXml, TimeSpan time)
        {
            try
            {
                var userDefaultPeriod = "";

                // The period label is the name of the user's default period for this database,
                // "Custom" when no defined period is set, or the defined period itself. Single
                // throws unless exactly one UserDatabase matches the user, and the catch below
                // swallows that.
                if (queryXml.View.UseDefaultPeriod)
                    userDefaultPeriod = database.UserDatabases.Single(d => d.UserID == user.ID).DefaultPeriod.Name;
                else if (string.IsNullOrEmpty(queryXml.View.DefinedPeriod))
                    userDefaultPeriod = "Custom";
                else
                    userDefaultPeriod = queryXml.View.DefinedPeriod;

                // Time is truncated to whole milliseconds, so 1234.9 ms is stored as 1234.
                LogQueries.Add(new LogQuery
                {
                    Moment = DateTime.UtcNow,
                    Type = type,
                    Username = user?.Username.Trim(),
                    Database = database.DisplayName,
                    DatabaseName = database.Name,
                    Mode = queryXml.View.Mode,
                    Dimension = queryXml.View.Dimension,
                    Selections = queryXml.Selections.ToList().SelectionText(),
                    Period = userDefaultPeriod,
                    Kind = queryXml.View.Kind,
                    // only save chart type if we are in a chart
                    // so we don't have to do null checks at the other end :)
                    Chart = queryXml.View.Kind == "Chart"
                        ? queryXml.Chart.Type
                        : null,
                    Time = (int)time.TotalMilliseconds
                });

                // Saves immediately, which also commits any other changes pending on this context.
                // Any failure is swallowed, so query logging never interrupts the caller.
                SaveChanges();
            }
            catch
            {
            }
        }

        public void LogSubscription(string username, int subscribeID, string database, string favourite,
            string dashboard,
            string exportType, string email, int attachmentSize, bool hasSent, Exception error = null)
        {
            try
            {
                // A null error is stored as an empty string.
                LogSubscriptions.Add(new LogSubscription
                {
                    Moment = DateTime.UtcNow,
                    SubscribeID = subscribeID,
                    Username = username,

                    Database = database,
                    Favourite = favourite,
                    Dashboard = dashboard,
                    ExportType = exportType,
                    Email = email,
                    AttachmentSize = attachmentSize,
                    HasSent = hasSent,
                    Error = error == null ? "" : error.GetMessage(true, true)
                });

                // As in LogQuery, this SaveChanges commits all pending changes and any failure is
                // ignored.
                SaveChanges();
            }
            catch (Exception)
            {
            }
        }

        public void LogSync(string sourceName, string sourceType, string username, string type, int itemCount,
            int warningCount, bool hasError, string error, TimeSpan duration, string syncVersion)
        {
            try
            {
                LogSyncs.Add(new LogSync
                {
                    Moment = DateTime.UtcNow,
                    Username = username,
                    SourceName = sourceName,
                    SourceType = sourceType,
                    Type = type,
                    ItemCount = itemCount,
                    WarningCount = warningCount,
                    HasError = hasError,
                    Error = error,
                    Duration = duration,
                    Version = syncVersion
                });
                // Same save-and-swallow behaviour as LogSubscription, including committing other
                // pending changes.
                SaveChanges();
            }
            catch (Exception)
            {
            }
        }
    }
}
