using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using Shared.App.Session;
using Shared.Context;
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Entity Framework context over the cloud database. The tables come from the cloud database
    /// script (Sql/Sql.resx), never from Entity Framework; the model is code-first (CloudEntitiesModel).
    /// </summary>
    public class CloudEntities : DbContext, ICloudEntities
    {
        static CloudEntities()
        {
            System.Data.Entity.Database.SetInitializer<CloudEntities>(null);
        }

        /// <summary>
        /// Takes either a plain SQL connection string or an entity connection string (metadata=...;provider connection
        /// string=...); the model is code-first, so only the provider connection string is used.
        /// </summary>
        public CloudEntities(string entityConnectionString, IUsernameProvider usernameProvider)
            : base(ProviderConnectionString(entityConnectionString))
        {
            UsernameProvider = usernameProvider;
        }

        private IUsernameProvider UsernameProvider { get; }

        public IDbContextConnectionWrapper DbContextConnectionWrapper => new DbContextConnectionWrapper(Database);

        public IChangeTrackerWrapper WrappedChangeTracker => new ChangeTrackerWrapper(ChangeTracker);

        public IDbEntityEntryWrapper WrappedEntry(object entity) => new DbEntityEntryWrapper(Entry(entity));

        System.Data.Entity.Database IDbContext.Database => Database;

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            CloudEntitiesModel.Configure(modelBuilder);
        }

        /// <summary>
        /// Organisations record who created and who last changed them: the signed-in user's name
        /// and the time are stamped here on save.
        /// </summary>
        public override int SaveChanges()
        {
            var username = UsernameProvider?.Username;
            var now = DateTime.UtcNow;

            foreach (var entry in ChangeTracker.Entries<Organisation>().Where(e => e.State == EntityState.Added || e.State == EntityState.Modified))
            {
                if (entry.State == EntityState.Added)
                {
                    entry.Entity.CreatedByUserName = username;
                    entry.Entity.CreatedOn = now;
                }

                entry.Entity.ModifiedByUserName = username;
                entry.Entity.ModifiedOn = now;
            }

            return base.SaveChanges();
        }

        private static string ProviderConnectionString(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };

            return builder.ContainsKey("provider connection string")
                ? (string)builder["provider connection string"]
                : connectionString;
        }

        public virtual DbSet<Account> Accounts { get; set; }
        public virtual DbSet<Build> Builds { get; set; }
        public virtual DbSet<Contact> Contacts { get; set; }
        public virtual DbSet<Dashboard> Dashboards { get; set; }
        public virtual DbSet<DashboardUsage> DashboardUsages { get; set; }
        public virtual DbSet<Database> Databases { get; set; }
        public virtual DbSet<DatabaseUsage> DatabaseUsages { get; set; }
        public virtual DbSet<EFSolution> EFSolutions { get; set; }
        public virtual DbSet<Group> Groups { get; set; }
        public virtual DbSet<Licence> Licences { get; set; }
        public virtual DbSet<Log> Logs { get; set; }
        public virtual DbSet<Metric> Metrics { get; set; }
        public virtual DbSet<Organisation> Organisations { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<ProfileSetting> ProfileSettings { get; set; }
        public virtual DbSet<Region> Regions { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<SqlServer> SqlServers { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }
}
