/*
 * Callers work with the cloud tables through this interface rather than the concrete context.
 * CloudEntities implements it with virtual DbSet properties that also have setters, while the
 * interface exposes only the getters.
 */
using System.Data.Entity;
using Shared.EF.Context;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Entity Framework context over the cloud database, with one DbSet for each table.
    /// </summary>
    public interface ICloudEntities : IDbContext
    {
        DbSet<Account> Accounts { get; }
        DbSet<Build> Builds { get; }
        DbSet<Contact> Contacts { get; }
        DbSet<Dashboard> Dashboards { get; }
        DbSet<DashboardUsage> DashboardUsages { get; }
        DbSet<Database> Databases { get; }
        DbSet<DatabaseUsage> DatabaseUsages { get; }
        DbSet<EFSolution> EFSolutions { get; }
        DbSet<Group> Groups { get; }
        DbSet<Licence> Licences { get; }
        DbSet<Log> Logs { get; }
        DbSet<Metric> Metrics { get; }
        DbSet<Organisation> Organisations { get; }
        DbSet<Profile> Profiles { get; }
        DbSet<ProfileSetting> ProfileSettings { get; }
        DbSet<Region> Regions { get; }
        DbSet<Setting> Settings { get; }
        DbSet<SqlServer> SqlServers { get; }
        DbSet<User> Users { get; }

        /// <summary>
        /// A wrapper over the context's change tracker; CloudEntities builds a new wrapper on each
        /// read. SaveChanges in CloudEntities reads the same tracker when it stamps organisations.
        /// </summary>
        IChangeTrackerWrapper WrappedChangeTracker { get; }
    }
}
