/*
 * Builds the code-first mapping in four passes over one DbModelBuilder: table names, then keys and
 * column shapes, then the relationships involving EFUser, then the remaining relationships. Keys
 * declared in the second pass matter to the fourth: the DatabaseID key of EFDatabaseUsage is also
 * what ties a usage row to its database.
 */
using System.Data.Entity;

namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// The code-first mapping of the master database: table and column names, keys and the relationships the conventions
	/// cannot work out alone (several navigations between the same two entities, foreign keys not named after their
	/// navigation, many-to-many link tables). Sql/Sql.resx (DorlavexMaster) creates the same tables.
	/// Deleting a user never cascades: the user contexts purge or transfer what a user owns before removing the user.
	/// </summary>
	public static class MasterEntitiesModel
	{
		public static void Configure(DbModelBuilder modelBuilder)
		{
			ConfigureTables(modelBuilder);
			ConfigureKeysAndColumns(modelBuilder);
			ConfigureUserRelationships(modelBuilder);
			ConfigureOtherRelationships(modelBuilder);
		}

		/// <summary>
		/// Pins every table name so it does not depend on EF's pluralising convention: Calendar
		/// stays Calendar rather than Calendars, and the EF prefix is dropped, so EFDatabase maps
		/// to Databases and EFLogQuery to LogQuery. Calling Entity&lt;T&gt;() also adds T to the
		/// model whether or not a DbSet names it.
		/// </summary>
		private static void ConfigureTables(DbModelBuilder modelBuilder)
		{
			modelBuilder.Entity<AlertCache>().ToTable("AlertCache");
			modelBuilder.Entity<Calendar>().ToTable("Calendar");
			modelBuilder.Entity<Comment>().ToTable("Comment");
			modelBuilder.Entity<EFCustomChartType>().ToTable("CustomChartType");
			modelBuilder.Entity<CustomPeriod>().ToTable("CustomPeriod");
			modelBuilder.Entity<CustomPeriodType>().ToTable("CustomPeriodType");
			modelBuilder.Entity<CustomView>().ToTable("CustomView");
			modelBuilder.Entity<Dashboard>().ToTable("Dashboard");
			modelBuilder.Entity<DatabaseHistory>().ToTable("DatabaseHistory");
			// Plural, as are Users, Solutions and most later tables; each string must match the
			// real table, whatever the style of its neighbours.
			modelBuilder.Entity<EFDatabase>().ToTable("Databases");
			modelBuilder.Entity<DefinedPeriod>().ToTable("DefinedPeriod");
			modelBuilder.Entity<EFCustomAction>().ToTable("CustomAction");
			modelBuilder.Entity<EFCustomActionDatabase>().ToTable("CustomActionDatabase");
			modelBuilder.Entity<Favourite>().ToTable("Favourite");
			modelBuilder.Entity<Folder>().ToTable("Folder");
			modelBuilder.Entity<EFGeoCache>().ToTable("GeoCache");
			modelBuilder.Entity<Line>().ToTable("Line");
			modelBuilder.Entity<LogActivity>().ToTable("LogActivity");
			modelBuilder.Entity<EFLogAudit>().ToTable("LogAudit");
			modelBuilder.Entity<EFLogBuild>().ToTable("LogBuild");
			modelBuilder.Entity<EFLogError>().ToTable("LogError");
			modelBuilder.Entity<EFLogQuery>().ToTable("LogQuery");
			modelBuilder.Entity<LogRecent>().ToTable("LogRecent");
			modelBuilder.Entity<EFLogSubscription>().ToTable("LogSubscription");
			modelBuilder.Entity<EFLogSync>().ToTable("LogSync");
			modelBuilder.Entity<Offline>().ToTable("Offline");
			modelBuilder.Entity<EFParameter>().ToTable("Parameter");
			modelBuilder.Entity<Profile>().ToTable("Profile");
			modelBuilder.Entity<ProfileSetting>().ToTable("ProfileSetting");
			modelBuilder.Entity<Query>().ToTable("Query");
			modelBuilder.Entity<Session>().ToTable("Session");
			modelBuilder.Entity<EFSetting>().ToTable("Setting");
			modelBuilder.Entity<EFSubscribe>().ToTable("Subscribe");
			modelBuilder.Entity<UserDashboard>().ToTable("UserDashboard");
			modelBuilder.Entity<EFUserDatabase>().ToTable("UserDatabase");
			modelBuilder.Entity<UserFavourite>().ToTable("UserFavourite");
			modelBuilder.Entity<UserFolder>().ToTable("UserFolder");
			modelBuilder.Entity<UserMeasureFormatting>().ToTable("UserMeasureFormatting");
			modelBuilder.Entity<EFUser>().ToTable("Users");
			modelBuilder.Entity<EFVersion>().ToTable("Version");
			modelBuilder.Entity<Widget>().ToTable("Widget");
			modelBuilder.Entity<WorkingDay>().ToTable("WorkingDay");
			modelBuilder.Entity<EFSolution>().ToTable("Solutions");
			modelBuilder.Entity<EFSolutionSource>().ToTable("SolutionSources");
			modelBuilder.Entity<EFNotification>().ToTable("Notifications");
			modelBuilder.Entity<EFUserNotification>().ToTable("UserNotifications");
			modelBuilder.Entity<EFLogSecurity>().ToTable("LogSecurity");
			modelBuilder.Entity<EFBookmark>().ToTable("Bookmarks");
			modelBuilder.Entity<EFCustomActionHistory>().ToTable("CustomActionHistories");
			modelBuilder.Entity<EFDorlavexConnect>().ToTable("DorlavexConnects");
			modelBuilder.Entity<EFDorlavexConnectVersion>().ToTable("DorlavexConnectVersions");
			modelBuilder.Entity<EFDorlavexConnectRun>().ToTable("DorlavexConnectRuns");
			modelBuilder.Entity<EFPresentation>().ToTable("Presentations");
			modelBuilder.Entity<EFSlide>().ToTable("Slides");
			modelBuilder.Entity<EFPresentationWidget>().ToTable("PresentationWidgets");
			modelBuilder.Entity<EFCellComment>().ToTable("CellComments");
			modelBuilder.Entity<EFConnectorParameter>().ToTable("ConnectorParameters");
			// EFDatabaseUsage has no ID column; its key is set to DatabaseID in
			// ConfigureKeysAndColumns.
			modelBuilder.Entity<EFDatabaseUsage>().ToTable("DatabaseUsages");
			modelBuilder.Entity<EFUserLoginAttempt>().ToTable("UserLoginAttempts");
			modelBuilder.Entity<EFAppGeneratedData>().ToTable("AppGeneratedData");
			modelBuilder.Entity<EFGrouping>().ToTable("Groupings");
			modelBuilder.Entity<EFGroupingDimension>().ToTable("GroupingDimensions");
			modelBuilder.Entity<EFGroupingMapping>().ToTable("GroupingMappings");
		}

		/// <summary>
		/// Declares the keys EF cannot find by convention, which looks for a property named ID or
		/// the type name plus ID, and shapes the columns whose defaults would not match the tables.
		/// </summary>
		private static void ConfigureKeysAndColumns(DbModelBuilder modelBuilder)
		{
			// A session row is found by its token, not by a numeric ID.
			modelBuilder.Entity<Session>().HasKey(s => s.Token);
			// At most one row per user name; inserting a second row for the same name breaks the
			// key.
			modelBuilder.Entity<EFUserLoginAttempt>().HasKey(a => a.Username);
			// DatabaseID is both key and, through the one-to-one mapping in
			// ConfigureOtherRelationships, the foreign key to Databases, so a database has at most
			// one usage row.
			modelBuilder.Entity<EFDatabaseUsage>().HasKey(u => u.DatabaseID);
			// Link entities are keyed on both IDs, so the same user and dashboard can be linked
			// only once; the four lines after follow the same rule.
			modelBuilder.Entity<UserDashboard>().HasKey(ud => new { ud.UserID, ud.DashboardID });
			modelBuilder.Entity<EFUserDatabase>().HasKey(ud => new { ud.UserID, ud.DatabaseID });
			modelBuilder.Entity<UserFavourite>().HasKey(uf => new { uf.UserID, uf.FavouriteID });
			modelBuilder.Entity<UserFolder>().HasKey(uf => new { uf.UserID, uf.FolderID });
			modelBuilder.Entity<EFUserNotification>().HasKey(un => new { un.UserID, un.NotificationID });

			// The user name sits in a fixed-width column, so reads come back padded: Username trims it.
			modelBuilder.Entity<EFUser>().Property(u => u.UserName_WithoutTrim).HasColumnName("Username").IsFixedLength().HasMaxLength(50).IsRequired();
			// Username is the trimmed form of the mapped UserName_WithoutTrim, so it is ignored to
			// keep EF from mapping a second column; HashedPassword likewise gets no column here.
			modelBuilder.Entity<EFUser>().Ignore(u => u.Username);
			modelBuilder.Entity<EFUser>().Ignore(u => u.HashedPassword);

			// The property name differs from the column, which is BuildSchedule.
			modelBuilder.Entity<EFDatabase>().Property(d => d.BuildScheduleJSON).HasColumnName("BuildSchedule");
			// IsDesigned exists only in memory; EF neither reads nor writes it.
			modelBuilder.Entity<EFDatabase>().Ignore(d => d.IsDesigned);

			// Fixed width 50 means values shorter than 50 characters come back padded with spaces,
			// and nothing here trims them, unlike the user name on EFUser.
			modelBuilder.Entity<EFLogAudit>().Property(l => l.Administrator).IsFixedLength().HasMaxLength(50);
			modelBuilder.Entity<EFLogAudit>().Property(l => l.Username).IsFixedLength().HasMaxLength(50);
			modelBuilder.Entity<EFLogError>().Property(l => l.Username).IsFixedLength().HasMaxLength(50);
			modelBuilder.Entity<EFLogQuery>().Property(l => l.Username).IsFixedLength().HasMaxLength(50);

			// Up to 256 characters, wider than the 50-character user name column of Users.
			modelBuilder.Entity<EFUserLoginAttempt>().Property(a => a.Username).HasMaxLength(256);
			// decimal(9,6) keeps six decimal places and three whole digits, enough for ±180
			// degrees; under EF's default of decimal(18,2), a latitude of 51.507351 would be
			// stored as 51.51.
			modelBuilder.Entity<EFGeoCache>().Property(g => g.Latitude).HasPrecision(9, 6);
			modelBuilder.Entity<EFGeoCache>().Property(g => g.Longitude).HasPrecision(9, 6);
		}

		/// <summary>
		/// Maps each collection on EFUser to its foreign key. EF cascades deletes on required
		/// relationships by default, so each WithRequired here is followed by
		/// WillCascadeOnDelete(false); WithOptional ones are left alone, because EF does not
		/// cascade those.
		/// </summary>
		private static void ConfigureUserRelationships(DbModelBuilder modelBuilder)
		{
			var user = modelBuilder.Entity<EFUser>();

			user.HasMany(u => u.AlertCaches).WithRequired(a => a.User).HasForeignKey(a => a.UserID).WillCascadeOnDelete(false);
			// The key column is CreatedByID, not UserID, so it has to be named explicitly.
			user.HasMany(u => u.Comments).WithRequired(c => c.User).HasForeignKey(c => c.CreatedByID).WillCascadeOnDelete(false);
			// Optional: OwnerID may be null, which leaves a view without an owner.
			user.HasMany(u => u.CustomViews).WithOptional(v => v.User).HasForeignKey(v => v.OwnerID);
			user.HasMany(u => u.Dashboards).WithOptional(d => d.Owner).HasForeignKey(d => d.OwnerID);
			// No navigation leads back from DefinedPeriod to the user; the period carries only
			// UserID, and null means no user.
			user.HasMany(u => u.DefinedPeriods).WithOptional().HasForeignKey(p => p.UserID);
			user.HasMany(u => u.Favourites).WithOptional(f => f.Owner).HasForeignKey(f => f.OwnerID);
			user.HasMany(u => u.LogActivities).WithOptional(l => l.User).HasForeignKey(l => l.UserID);
			user.HasMany(u => u.LogRecents).WithRequired(l => l.User).HasForeignKey(l => l.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.Offlines).WithRequired(o => o.User).HasForeignKey(o => o.UserID).WillCascadeOnDelete(false);
			// Runs the other way: a user may point at one profile through ProfileID, and a profile
			// lists its users.
			user.HasOptional(u => u.Profile).WithMany(p => p.Users).HasForeignKey(u => u.ProfileID);
			user.HasMany(u => u.Sessions).WithRequired(s => s.User).HasForeignKey(s => s.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.Settings).WithOptional(s => s.User).HasForeignKey(s => s.UserID);
			user.HasMany(u => u.Subscribes).WithRequired(s => s.User).HasForeignKey(s => s.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.UserDashboards).WithRequired(ud => ud.User).HasForeignKey(ud => ud.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.UserDatabases).WithRequired(ud => ud.User).HasForeignKey(ud => ud.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.UserFavourites).WithRequired(uf => uf.User).HasForeignKey(uf => uf.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.UserFolders).WithRequired(uf => uf.User).HasForeignKey(uf => uf.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.UserMeasureFormattings).WithRequired(m => m.User).HasForeignKey(m => m.UserID).WillCascadeOnDelete(false);
			user.HasMany(u => u.Solutions).WithRequired(s => s.Owner).HasForeignKey(s => s.OwnerID).WillCascadeOnDelete(false);
			user.HasMany(u => u.Versions).WithOptional(v => v.User).HasForeignKey(v => v.UserID);
			user.HasMany(u => u.UserNotifications).WithRequired(un => un.User).HasForeignKey(un => un.UserID).WillCascadeOnDelete(false);
			// Bookmark has no user navigation here, and its key property is spelled UserId.
			user.HasMany(u => u.Bookmarks).WithRequired().HasForeignKey(b => b.UserId).WillCascadeOnDelete(false);
			// ModifiedBy holds the user's key, and User is the navigation over it.
			user.HasMany(u => u.DorlavexConnectVersions).WithOptional(v => v.User).HasForeignKey(v => v.ModifiedBy);
			user.HasMany(u => u.Presentations).WithRequired(p => p.Owner).HasForeignKey(p => p.OwnerID).WillCascadeOnDelete(false);
			user.HasMany(u => u.CellComments).WithRequired().HasForeignKey(c => c.UserID).WillCascadeOnDelete(false);

			// Dashboard's second link to the user besides Owner; WithMany() with no collection
			// keeps it apart from EFUser.Dashboards, which belongs to Owner.
			modelBuilder.Entity<Dashboard>().HasOptional(d => d.ModifiedBy).WithMany().HasForeignKey(d => d.ModifiedByID);
			// Required, so the cascade that convention would add is turned off, as for the user's
			// own collections.
			modelBuilder.Entity<EFPresentation>().HasRequired(p => p.ModifiedBy).WithMany().HasForeignKey(p => p.ModifiedByID).WillCascadeOnDelete(false);

			// Many-to-many through link tables that have no entity class; the left key is the user
			// side and the right key the other, e.g. DatabaseOwner(UserID, DatabaseID).
			user.HasMany(u => u.OwnedDatabases).WithMany(d => d.Owners).Map(m => m.ToTable("DatabaseOwner").MapLeftKey("UserID").MapRightKey("DatabaseID"));
			user.HasMany(u => u.CustomActions).WithMany(c => c.Users).Map(m => m.ToTable("UserCustomAction").MapLeftKey("UserID").MapRightKey("CustomActionID"));
			user.HasMany(u => u.DorlavexConnects).WithMany(c => c.Users).Map(m => m.ToTable("UserDorlavexConnect").MapLeftKey("UserID").MapRightKey("DorlavexConnectID"));
		}

		/// <summary>
		/// Relationships that do not involve EFUser.
		/// </summary>
		private static void ConfigureOtherRelationships(DbModelBuilder modelBuilder)
		{
			// Required and not exempted from cascade, so EF treats deleting a database as deleting
			// its defined periods.
			modelBuilder.Entity<EFDatabase>().HasMany(d => d.DefinedPeriods).WithRequired().HasForeignKey(p => p.DatabaseID);
			// A database may belong to no solution; SolutionID is then null.
			modelBuilder.Entity<EFDatabase>().HasOptional(d => d.Solution).WithMany(s => s.Databases).HasForeignKey(d => d.SolutionID);
			// One-to-one with a shared key: the usage row's DatabaseID is its foreign key, a usage
			// row needs a database, and a database may have none. WithOptional() leaves EFDatabase
			// without a navigation to its usage.
			modelBuilder.Entity<EFDatabaseUsage>().HasRequired(u => u.Database).WithOptional();
			// A user's database entry may name a default period, but the period lists no entries
			// back.
			modelBuilder.Entity<EFUserDatabase>().HasOptional(ud => ud.DefaultPeriod).WithMany().HasForeignKey(ud => ud.DefaultPeriodID);

			// Folders and dashboards are many-to-many through FolderDashboard, keyed FolderID then
			// DashboardID.
			modelBuilder.Entity<Folder>().HasMany(f => f.Dashboards).WithMany(d => d.Folders).Map(m => m.ToTable("FolderDashboard").MapLeftKey("FolderID").MapRightKey("DashboardID"));
			modelBuilder.Entity<Folder>().HasMany(f => f.Favourites).WithMany(f => f.Folders).Map(m => m.ToTable("FolderFavourite").MapLeftKey("FolderID").MapRightKey("FavouriteID"));
			modelBuilder.Entity<EFSolution>().HasMany(s => s.CustomPeriodTypes).WithMany(t => t.Solutions).Map(m => m.ToTable("SolutionCustomPeriodType").MapLeftKey("SolutionID").MapRightKey("CustomPeriodTypeID"));
			// An export may exist without a solution.
			modelBuilder.Entity<EFSolution>().HasMany(s => s.Exports).WithOptional(c => c.Solution).HasForeignKey(c => c.SolutionID);

			// The foreign key is named ConnectorID, not after EFDorlavexConnect, so it must be
			// given explicitly.
			modelBuilder.Entity<EFDorlavexConnect>().HasMany(c => c.ConnectorParameters).WithRequired().HasForeignKey(p => p.ConnectorID);
			// Grouping, dimension and mapping form a chain of required links, each left with the
			// convention's cascade: removing a grouping removes its dimensions, and they remove
			// their mappings.
			modelBuilder.Entity<EFGrouping>().HasMany(g => g.GroupingDimensions).WithRequired().HasForeignKey(d => d.GroupingID);
			modelBuilder.Entity<EFGroupingDimension>().HasMany(d => d.GroupingMappings).WithRequired().HasForeignKey(m => m.GroupingDimensionID);
		}
	}
}
