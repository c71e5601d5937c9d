/*
 * Entity Framework 6 context contract for the master entities, with one get-only DbSet for each
 * entity type, covering users, profiles, dashboards, folders, custom actions, groupings,
 * connectors, logs, presentations and more.
 */
using System.Data.Entity;
using System.Data.SqlClient;
using Shared.EF.Context;

namespace Dorlavex.Master.Entities
{
    /// <summary>
    /// Because it extends IDbContext and IDisposable, whoever creates an instance owns it and must
    /// dispose it, and because every DbSet is get-only, callers can query and change rows but
    /// cannot replace a set.
    /// </summary>
    public interface IMasterEntities : IDbContext, System.IDisposable
    {
        /// <summary>
        /// Each property name is its entity type name made plural by rote, for example EFLogQuery
        /// becomes EFLogQueries and EFAppGeneratedData becomes EFAppGeneratedDatas, so follow that
        /// pattern when adding a set.
        /// </summary>
        DbSet<AlertCache> AlertCaches { get; }
        DbSet<Calendar> Calendars { get; }
        DbSet<Comment> Comments { get; }
        DbSet<CustomPeriod> CustomPeriods { get; }
        DbSet<CustomPeriodType> CustomPeriodTypes { get; }
        DbSet<CustomView> CustomViews { get; }
        DbSet<Dashboard> Dashboards { get; }
        DbSet<DatabaseHistory> DatabaseHistories { get; }
        DbSet<DefinedPeriod> DefinedPeriods { get; }
        /// <summary>
        /// A DbSet is an IQueryable, so a LINQ query over these sets is translated to SQL and runs
        /// when it is enumerated, not when it is built.
        /// </summary>
        DbSet<EFAppGeneratedData> EFAppGeneratedDatas { get; }
        DbSet<EFCustomActionDatabase> EFCustomActionDatabases { get; }
        DbSet<EFBookmark> EFBookmarks { get; }
        DbSet<EFCustomAction> EFCustomActions { get; }
        DbSet<EFCustomChartType> EFCustomChartTypes { get; }
        DbSet<EFDatabase> EFDatabases { get; }
        DbSet<EFGeoCache> EFGeoCaches { get; }
        DbSet<EFGrouping> EFGroupings { get; }
        DbSet<EFGroupingDimension> EFGroupingDimensions { get; }
        DbSet<EFGroupingMapping> EFGroupingMappings { get; }
        /// <summary>
        /// Each log kind (audit, build, error, query, security, subscription and sync) has its own
        /// set, so a search across log kinds has to query each set.
        /// </summary>
        DbSet<EFLogAudit> EFLogAudits { get; }
        DbSet<EFLogBuild> EFLogBuilds { get; }
        DbSet<EFLogError> EFLogErrors { get; }
        DbSet<EFLogQuery> EFLogQueries { get; }
        DbSet<EFLogSecurity> EFLogSecurities { get; }
        DbSet<EFLogSubscription> EFLogSubscriptions { get; }
        DbSet<EFLogSync> EFLogSyncs { get; }
        DbSet<EFNotification> EFNotifications { get; }
        DbSet<EFParameter> EFParameters { get; }
        DbSet<EFDorlavexConnect> EFDorlavexConnects { get; }
        DbSet<EFDorlavexConnectVersion> EFDorlavexConnectVersions { get; }
        DbSet<EFDorlavexConnectRun> EFDorlavexConnectRuns { get; }
        DbSet<EFConnectorParameter> EFConnectorParameters { get; }
        DbSet<EFSetting> EFSettings { get; }
        DbSet<EFSolution> EFSolutions { get; }
        DbSet<EFSolutionSource> EFSolutionSources { get; }
        DbSet<EFSubscribe> EFSubscribes { get; }
        DbSet<EFUserDatabase> EFUserDatabases { get; }
        DbSet<EFUserNotification> EFUserNotifications { get; }
        DbSet<EFUser> EFUsers { get; }
        DbSet<EFVersion> EFVersions { get; }
        DbSet<Favourite> Favourites { get; }
        DbSet<Folder> Folders { get; }
        DbSet<Line> Lines { get; }
        DbSet<LogActivity> LogActivities { get; }
        DbSet<LogRecent> LogRecents { get; }
        DbSet<Offline> Offlines { get; }
        DbSet<Profile> Profiles { get; }
        DbSet<ProfileSetting> ProfileSettings { get; }
        DbSet<Query> Queries { get; }
        DbSet<Session> Sessions { get; }
        DbSet<UserDashboard> UserDashboards { get; }
        DbSet<UserFavourite> UserFavourites { get; }
        DbSet<UserFolder> UserFolders { get; }
        DbSet<UserMeasureFormatting> UserMeasureFormattings { get; }
        DbSet<Widget> Widgets { get; }
        DbSet<WorkingDay> WorkingDays { get; }
        DbSet<EFCustomActionHistory> EFCustomActionHistories { get; }
        DbSet<EFPresentation> EFPresentations { get; }
        DbSet<EFSlide> EFSlides { get; }
        DbSet<EFPresentationWidget> EFPresentationWidgets { get; }
        DbSet<EFCellComment> EFCellComments { get; }
        DbSet<EFDatabaseUsage> EFDatabaseUsages { get; }
        DbSet<EFUserLoginAttempt> EFUserLoginAttempts { get; }
    }
}
