/*
 * Tells Entity Framework's code-first model builder how the master-database classes fit a schema
 * that already exists. Configure is the single entry point and runs four steps that all add to the
 * same DbModelBuilder: table names first, then keys and column mappings, then the relationships
 * hanging off User, then the remaining relationships. The steps share no state besides the
 * builder. Each class that needs a setting is named explicitly, and properties with no column of
 * their own are ignored so that EF does not look for one.
 */
namespace Dorlavex.Models.Master
{
    using System.Data.Entity;

    /// <summary>
    /// The code-first mapping of DorlavexMaster onto the master database that 041's script (Sql/Sql.resx,
    /// DorlavexMaster) creates, the same tables and columns as 041's MasterEntitiesModel: table names, the columns
    /// these classes name otherwise, keys, and the relationships the conventions cannot work out alone. Deleting a
    /// user never cascades, as in the script.
    /// </summary>
    public static class DorlavexMasterModel
    {
        public static void Configure(DbModelBuilder modelBuilder)
        {
            // Every step adds to the same builder, so a new mapping can go in whichever step fits
            // its kind.
            ConfigureTables(modelBuilder);
            ConfigureKeysAndColumns(modelBuilder);
            ConfigureUserRelationships(modelBuilder);
            ConfigureOtherRelationships(modelBuilder);
        }

        private static void ConfigureTables(DbModelBuilder modelBuilder)
        {
            // Each entity is given its table name explicitly because EF6's default convention
            // pluralises class names: without this line AlertCache would map to "AlertCaches". The
            // same rule is why Comment stays "Comment" while Database maps to "Databases".
            modelBuilder.Entity<AlertCache>().ToTable("AlertCache");
            modelBuilder.Entity<Comment>().ToTable("Comment");
            modelBuilder.Entity<ConnectorParameter>().ToTable("ConnectorParameters");
            modelBuilder.Entity<CustomChartType>().ToTable("CustomChartType");
            modelBuilder.Entity<CustomPeriod>().ToTable("CustomPeriod");
            modelBuilder.Entity<CustomPeriodType>().ToTable("CustomPeriodType");
            modelBuilder.Entity<CustomView>().ToTable("CustomView");
            modelBuilder.Entity<Dashboard>().ToTable("Dashboard");
            // Database here is the master's own Database class, not System.Data.Entity.Database.
            // Types of the enclosing namespace take precedence over those brought in by the using
            // directive inside it.
            modelBuilder.Entity<Database>().ToTable("Databases");
            modelBuilder.Entity<DatabaseHistory>().ToTable("DatabaseHistory");
            modelBuilder.Entity<DefinedPeriod>().ToTable("DefinedPeriod");
            modelBuilder.Entity<DorlavexConnect>().ToTable("DorlavexConnects");
            modelBuilder.Entity<DorlavexConnectRun>().ToTable("DorlavexConnectRuns");
            modelBuilder.Entity<DorlavexConnectVersion>().ToTable("DorlavexConnectVersions");
            // The Export and ExportDatabase classes sit in the CustomAction tables, which is also
            // why their foreign keys are mapped to CustomActionID further down.
            modelBuilder.Entity<Export>().ToTable("CustomAction");
            modelBuilder.Entity<ExportDatabase>().ToTable("CustomActionDatabase");
            modelBuilder.Entity<Favourite>().ToTable("Favourite");
            modelBuilder.Entity<Folder>().ToTable("Folder");
            modelBuilder.Entity<GeoCache>().ToTable("GeoCache");
            modelBuilder.Entity<Line>().ToTable("Line");
            modelBuilder.Entity<LogActivity>().ToTable("LogActivity");
            modelBuilder.Entity<LogAudit>().ToTable("LogAudit");
            modelBuilder.Entity<LogBuild>().ToTable("LogBuild");
            modelBuilder.Entity<LogError>().ToTable("LogError");
            modelBuilder.Entity<LogQuery>().ToTable("LogQuery");
            modelBuilder.Entity<LogRecent>().ToTable("LogRecent");
            modelBuilder.Entity<LogSubscription>().ToTable("LogSubscription");
            modelBuilder.Entity<LogSync>().ToTable("LogSync");
            modelBuilder.Entity<Offline>().ToTable("Offline");
            modelBuilder.Entity<Parameter>().ToTable("Parameter");
            modelBuilder.Entity<Profile>().ToTable("Profile");
            modelBuilder.Entity<ProfileSetting>().ToTable("ProfileSetting");
            modelBuilder.Entity<Setting>().ToTable("Setting");
            modelBuilder.Entity<Solution>().ToTable("Solutions");
            modelBuilder.Entity<SolutionSource>().ToTable("SolutionSources");
            modelBuilder.Entity<Subscribe>().ToTable("Subscribe");
            modelBuilder.Entity<User>().ToTable("Users");
            modelBuilder.Entity<UserDashboard>().ToTable("UserDashboard");
            modelBuilder.Entity<UserDatabase>().ToTable("UserDatabase");
            modelBuilder.Entity<UserFavourite>().ToTable("UserFavourite");
            modelBuilder.Entity<UserFolder>().ToTable("UserFolder");
            modelBuilder.Entity<UserLoginAttempt>().ToTable("UserLoginAttempts");
            modelBuilder.Entity<UserMeasureFormatting>().ToTable("UserMeasureFormatting");
            modelBuilder.Entity<Version>().ToTable("Version");
            modelBuilder.Entity<Widget>().ToTable("Widget");

            // The versions API's own subclass of Version is no stored type (a subclass would be mapped to the same table).
            modelBuilder.Ignore<Dorlavex.Controllers.API.VersionsController.ApiVersion>();
        }

        private static void ConfigureKeysAndColumns(DbModelBuilder modelBuilder)
        {
            // Login attempts are keyed by the user name itself, so there is at most one row per
            // name.
            modelBuilder.Entity<UserLoginAttempt>().HasKey(a => a.Username);
            // The user link rows are keyed by the pair of IDs, so a user has at most one row per
            // dashboard, database, favourite or folder.
            modelBuilder.Entity<UserDashboard>().HasKey(ud => new { ud.UserID, ud.DashboardID });
            modelBuilder.Entity<UserDatabase>().HasKey(ud => new { ud.UserID, ud.DatabaseID });
            modelBuilder.Entity<UserFavourite>().HasKey(uf => new { uf.UserID, uf.FavouriteID });
            modelBuilder.Entity<UserFolder>().HasKey(uf => new { uf.UserID, uf.FolderID });

            // The user name sits in a fixed-width column, so it reads back padded (callers trim it).
            modelBuilder.Entity<User>().Property(u => u.Username).IsFixedLength().HasMaxLength(50).IsRequired();

            // The class property carries a JSON suffix that the column does not have.
            modelBuilder.Entity<Database>().Property(d => d.BuildScheduleJSON).HasColumnName("BuildSchedule");
            // These two Database properties get no column, so EF neither reads nor writes them.
            modelBuilder.Entity<Database>().Ignore(d => d.IsDesigned);
            modelBuilder.Entity<Database>().Ignore(d => d.HasVersionWithNumberGreaterThanZero);
            // TypeID is stored in the PeriodTypeID column. The PeriodTypeID property is ignored on
            // the next line because, by convention, it would otherwise claim a column of that same
            // name.
            modelBuilder.Entity<DefinedPeriod>().Property(p => p.TypeID).HasColumnName("PeriodTypeID");
            modelBuilder.Entity<DefinedPeriod>().Ignore(p => p.PeriodTypeID);
            // Both foreign keys to Export read the CustomActionID column, matching the table
            // Export is mapped to.
            modelBuilder.Entity<ExportDatabase>().Property(d => d.ExportID).HasColumnName("CustomActionID");
            modelBuilder.Entity<Parameter>().Property(p => p.ExportID).HasColumnName("CustomActionID");
            modelBuilder.Entity<Solution>().Property(s => s.Mapping).HasColumnName("MappingJson");
            modelBuilder.Entity<UserFavourite>().Property(uf => uf.IsNew).HasColumnName("New");
            modelBuilder.Entity<Widget>().Property(w => w.IsMinimisedOnOpen).HasColumnName("IsMinimised");

            // Split and SubDatabase are stored under the names their older aliases carry.
            modelBuilder.Entity<UserDatabase>().Property(ud => ud.Split).HasColumnName("RestrictionXml");
            // SubDatabase and SubDatabaseName would both map to one column. Ignoring the alias
            // properties below, together with SplitXml, leaves one property per column.
            modelBuilder.Entity<UserDatabase>().Property(ud => ud.SubDatabase).HasColumnName("SubDatabaseName");
            modelBuilder.Entity<UserDatabase>().Ignore(ud => ud.RestrictionXml);
            modelBuilder.Entity<UserDatabase>().Ignore(ud => ud.SubDatabaseName);
            modelBuilder.Entity<UserDatabase>().Ignore(ud => ud.SplitXml);

            // Properties read from or written through other columns (the password, a user setting, the XML of a view or
            // widget, the schedule's JSON).
            modelBuilder.Entity<User>().Ignore(u => u.HashedPassword).Ignore(u => u.Language).Ignore(u => u.Group);
            // Column and Columns on a view get no column of their own.
            modelBuilder.Entity<CustomView>().Ignore(v => v.Column).Ignore(v => v.Columns);
            modelBuilder.Entity<Subscribe>().Ignore(s => s.Schedule);
            modelBuilder.Entity<Widget>().Ignore(w => w.Content).Ignore(w => w.EntityType).Ignore(w => w.LinkToDashboard).Ignore(w => w.RunAs)
                .Ignore(w => w.ShowUrl).Ignore(w => w.SortBy).Ignore(w => w.Url).Ignore(w => w.WidgetXml);

            // On the audit log, the From and To values are stored as ValueFrom and ValueTo.
            // Administrator and Username are fixed-width like User.Username, so they read back
            // padded to 50 characters.
            var audit = modelBuilder.Entity<LogAudit>();
            audit.Property(l => l.Database).HasColumnName("DatabaseName");
            audit.Property(l => l.From).HasColumnName("ValueFrom");
            audit.Property(l => l.To).HasColumnName("ValueTo");
            audit.Property(l => l.Administrator).IsFixedLength().HasMaxLength(50);
            audit.Property(l => l.Username).IsFixedLength().HasMaxLength(50);
            modelBuilder.Entity<LogError>().Property(l => l.Username).IsFixedLength().HasMaxLength(50);
            modelBuilder.Entity<LogQuery>().Property(l => l.Username).IsFixedLength().HasMaxLength(50);

            // Login-attempt names are allowed up to 256 characters, wider than the 50 of the user
            // table, and are not fixed-width.
            modelBuilder.Entity<UserLoginAttempt>().Property(a => a.Username).HasMaxLength(256);
            // Precision 9 with scale 6 leaves three digits before the point. A longitude such as
            // -179.123456 fits, while a seventh decimal place is rounded away.
            modelBuilder.Entity<GeoCache>().Property(g => g.Latitude).HasPrecision(9, 6);
            modelBuilder.Entity<GeoCache>().Property(g => g.Longitude).HasPrecision(9, 6);
        }

        private static void ConfigureUserRelationships(DbModelBuilder modelBuilder)
        {
            var user = modelBuilder.Entity<User>();

            // EF6 cascades deletes on required relationships by default, so every WithRequired
            // line here turns that off. Optional relationships do not cascade by default, so the
            // WithOptional lines need no such call.
            user.HasMany(u => u.AlertCaches).WithRequired(a => a.User).HasForeignKey(a => a.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.Comments).WithRequired(c => c.CreatedByUser).HasForeignKey(c => c.CreatedByID).WillCascadeOnDelete(false);
            // For optional relationships the foreign key is nullable, so a view, dashboard or
            // favourite may exist without an owner.
            user.HasMany(u => u.CustomViews).WithOptional(v => v.Owner).HasForeignKey(v => v.OwnerID);
            user.HasMany(u => u.Dashboards).WithOptional(d => d.Owner).HasForeignKey(d => d.OwnerID);
            user.HasMany(u => u.DefaultPeriods).WithOptional(p => p.User).HasForeignKey(p => p.UserID);
            user.HasMany(u => u.Favourites).WithOptional(f => f.Owner).HasForeignKey(f => f.OwnerID);
            user.HasMany(u => u.LogActivities).WithOptional(l => l.User).HasForeignKey(l => l.UserID);
            user.HasMany(u => u.LogRecents).WithRequired(l => l.User).HasForeignKey(l => l.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.Offlines).WithRequired(o => o.User).HasForeignKey(o => o.UserID).WillCascadeOnDelete(false);
            // Profile is configured from the user side: a user has zero or one profile, and a
            // profile lists all its users.
            user.HasOptional(u => u.Profile).WithMany(p => p.Users).HasForeignKey(u => u.ProfileID);
            user.HasMany(u => u.Settings).WithOptional(s => s.User).HasForeignKey(s => s.UserID);
            user.HasMany(u => u.Subscribes).WithRequired(s => s.User).HasForeignKey(s => s.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.UserDashboards).WithRequired(ud => ud.User).HasForeignKey(ud => ud.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.UserDatabases).WithRequired(ud => ud.User).HasForeignKey(ud => ud.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.UserFavourites).WithRequired(uf => uf.User).HasForeignKey(uf => uf.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.UserFolders).WithRequired(uf => uf.User).HasForeignKey(uf => uf.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.UserMeasureFormattings).WithRequired(m => m.User).HasForeignKey(m => m.UserID).WillCascadeOnDelete(false);
            user.HasMany(u => u.Solutions).WithRequired(s => s.Owner).HasForeignKey(s => s.OwnerID).WillCascadeOnDelete(false);
            user.HasMany(u => u.Versions).WithOptional(v => v.User).HasForeignKey(v => v.UserID);
            // The foreign key on connector versions is the ModifiedBy property, not a property
            // named after User.
            user.HasMany(u => u.DorlavexConnectVersions).WithOptional(v => v.User).HasForeignKey(v => v.ModifiedBy);

            // Dashboard has two links to Users, OwnerID and ModifiedByID, which conventions cannot
            // tell apart. This one has no collection on User, hence WithMany() without an
            // argument.
            modelBuilder.Entity<Dashboard>().HasOptional(d => d.ModifiedBy).WithMany().HasForeignKey(d => d.ModifiedByID);

            // These many-to-many links use join tables with no entity class. The left key is
            // always the user's ID and the right key the other side's.
            user.HasMany(u => u.OwnedDatabases).WithMany(d => d.Owners).Map(m => m.ToTable("DatabaseOwner").MapLeftKey("UserID").MapRightKey("DatabaseID"));
            user.HasMany(u => u.Exports).WithMany(e => e.Users).Map(m => m.ToTable("UserCustomAction").MapLeftKey("UserID").MapRightKey("CustomActionID"));
            user.HasMany(u => u.DorlavexConnects).WithMany(c => c.Users).Map(m => m.ToTable("UserDorlavexConnect").MapLeftKey("UserID").MapRightKey("DorlavexConnectID"));
        }

        private static void ConfigureOtherRelationships(DbModelBuilder modelBuilder)
        {
            // A Setting can belong to a user, a database or neither, since both links are
            // optional.
            modelBuilder.Entity<Database>().HasMany(d => d.Settings).WithOptional(s => s.Databas).HasForeignKey(s => s.DatabaseID);
            // UserMeasureFormatting is required on both sides: each row names one user and one
            // database.
            modelBuilder.Entity<Database>().HasMany(d => d.UserMeasureFormattings).WithRequired(m => m.Databas).HasForeignKey(m => m.DatabaseID);
            // A user's database link may name a default period. DefinedPeriod.UserDatabases lists
            // the links that use it.
            modelBuilder.Entity<UserDatabase>().HasOptional(ud => ud.DefaultPeriod).WithMany(p => p.UserDatabases).HasForeignKey(ud => ud.DefaultPeriodID);
            // Connector parameters point to their connector through ConnectorID.
            modelBuilder.Entity<DorlavexConnect>().HasMany(c => c.ConnectorParameters).WithRequired(p => p.DorlavexConnect).HasForeignKey(p => p.ConnectorID);

            // Folders hold dashboards and favourites through join tables, so one dashboard or
            // favourite can sit in several folders.
            modelBuilder.Entity<Folder>().HasMany(f => f.Dashboards).WithMany(d => d.Folders).Map(m => m.ToTable("FolderDashboard").MapLeftKey("FolderID").MapRightKey("DashboardID"));
            modelBuilder.Entity<Folder>().HasMany(f => f.Favourites).WithMany(f => f.Folders).Map(m => m.ToTable("FolderFavourite").MapLeftKey("FolderID").MapRightKey("FavouriteID"));
            modelBuilder.Entity<Solution>().HasMany(s => s.CustomPeriodTypes).WithMany(t => t.Solutions).Map(m => m.ToTable("SolutionCustomPeriodType").MapLeftKey("SolutionID").MapRightKey("CustomPeriodTypeID"));
        }
    }
}
