namespace Dorlavex.Master.Entities
{
	using System.Data.Common;
	using System.Data.Entity;
	using System.Data.Entity.Infrastructure;
    using Shared.EF.Context;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Context_EF6", "0")]
	public class MasterEntities : DbContext, IMasterEntities
    {
        static MasterEntities()
        {
            // The tables come from the master database script (Sql/Sql.resx), never from Entity Framework.
            Database.SetInitializer<MasterEntities>(null);
        }

        /// <summary>
        /// Takes either a plain SQL connection string or an entity connection string (metadata=...;provider connection
        /// string=...); the model is code-first, so only the provider connection string is used.
        /// </summary>
        public MasterEntities(string entityConnectionString)
            : base(ProviderConnectionString(entityConnectionString))
        {
        }

        protected MasterEntities(DbConnection connection)
            : base(connection, true)
        {
        }

        public Shared.EF.Entities.DbContextWrappers.IDbContextConnectionWrapper DbContextConnectionWrapper => new Shared.EF.Entities.DbContextWrappers.DbContextConnectionWrapper(
            this.Database);

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            MasterEntitiesModel.Configure(modelBuilder);
        }

        public static string ProviderConnectionString(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };

            return builder.ContainsKey("provider connection string")
                ? (string)builder["provider connection string"]
                : connectionString;
        }
    
        public Shared.EF.Context.IDbEntityEntryWrapper WrappedEntry(object entity)
        {
            return new Shared.EF.Context.DbEntityEntryWrapper(this.Entry(entity));
        }

        Database Shared.EF.Context.IDbContext.Database => this.Database;

        public virtual DbSet<AlertCache> AlertCaches { get; set; }
        public virtual DbSet<Calendar> Calendars { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }
        public virtual DbSet<EFCustomChartType> EFCustomChartTypes { get; set; }
        public virtual DbSet<CustomPeriod> CustomPeriods { get; set; }
        public virtual DbSet<CustomPeriodType> CustomPeriodTypes { get; set; }
        public virtual DbSet<CustomView> CustomViews { get; set; }
        public virtual DbSet<Dashboard> Dashboards { get; set; }
        public virtual DbSet<DatabaseHistory> DatabaseHistories { get; set; }
        public virtual DbSet<EFDatabase> EFDatabases { get; set; }
        public virtual DbSet<DefinedPeriod> DefinedPeriods { get; set; }
        public virtual DbSet<EFCustomAction> EFCustomActions { get; set; }
        public virtual DbSet<EFCustomActionDatabase> EFCustomActionDatabases { get; set; }
        public virtual DbSet<Favourite> Favourites { get; set; }
        public virtual DbSet<Folder> Folders { get; set; }
        public virtual DbSet<EFGeoCache> EFGeoCaches { get; set; }
        public virtual DbSet<Line> Lines { get; set; }
        public virtual DbSet<LogActivity> LogActivities { get; set; }
        public virtual DbSet<EFLogAudit> EFLogAudits { get; set; }
        public virtual DbSet<EFLogBuild> EFLogBuilds { get; set; }
        public virtual DbSet<EFLogError> EFLogErrors { get; set; }
        public virtual DbSet<EFLogQuery> EFLogQueries { get; set; }
        public virtual DbSet<LogRecent> LogRecents { get; set; }
        public virtual DbSet<EFLogSubscription> EFLogSubscriptions { get; set; }
        public virtual DbSet<EFLogSync> EFLogSyncs { get; set; }
        public virtual DbSet<Offline> Offlines { get; set; }
        public virtual DbSet<EFParameter> EFParameters { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<ProfileSetting> ProfileSettings { get; set; }
        public virtual DbSet<Query> Queries { get; set; }
        public virtual DbSet<Session> Sessions { get; set; }
        public virtual DbSet<EFSetting> EFSettings { get; set; }
        public virtual DbSet<EFSubscribe> EFSubscribes { get; set; }
        public virtual DbSet<UserDashboard> UserDashboards { get; set; }
        public virtual DbSet<EFUserDatabase> EFUserDatabases { get; set; }
        public virtual DbSet<UserFavourite> UserFavourites { get; set; }
        public virtual DbSet<UserFolder> UserFolders { get; set; }
        public virtual DbSet<UserMeasureFormatting> UserMeasureFormattings { get; set; }
        public virtual DbSet<EFUser> EFUsers { get; set; }
        public virtual DbSet<EFVersion> EFVersions { get; set; }
        public virtual DbSet<Widget> Widgets { get; set; }
        public virtual DbSet<WorkingDay> WorkingDays { get; set; }
        public virtual DbSet<EFSolution> EFSolutions { get; set; }
        public virtual DbSet<EFSolutionSource> EFSolutionSources { get; set; }
        public virtual DbSet<EFNotification> EFNotifications { get; set; }
        public virtual DbSet<EFUserNotification> EFUserNotifications { get; set; }
        public virtual DbSet<EFLogSecurity> EFLogSecurities { get; set; }
        public virtual DbSet<EFBookmark> EFBookmarks { get; set; }
        public virtual DbSet<EFCustomActionHistory> EFCustomActionHistories { get; set; }
        public virtual DbSet<EFDorlavexConnectRun> EFDorlavexConnectRuns { get; set; }
        public virtual DbSet<EFDorlavexConnect> EFDorlavexConnects { get; set; }
        public virtual DbSet<EFDorlavexConnectVersion> EFDorlavexConnectVersions { get; set; }
        public virtual DbSet<EFPresentation> EFPresentations { get; set; }
        public virtual DbSet<EFPresentationWidget> EFPresentationWidgets { get; set; }
        public virtual DbSet<EFSlide> EFSlides { get; set; }
        public virtual DbSet<EFCellComment> EFCellComments { get; set; }
        public virtual DbSet<EFConnectorParameter> EFConnectorParameters { get; set; }
        public virtual DbSet<EFDatabaseUsage> EFDatabaseUsages { get; set; }
        public virtual DbSet<EFUserLoginAttempt> EFUserLoginAttempts { get; set; }
        public virtual DbSet<EFAppGeneratedData> EFAppGeneratedDatas { get; set; }
        public virtual DbSet<EFGroupingDimension> EFGroupingDimensions { get; set; }
        public virtual DbSet<EFGroupingMapping> EFGroupingMappings { get; set; }
        public virtual DbSet<EFGrouping> EFGroupings { get; set; }
    }
}
