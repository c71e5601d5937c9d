using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// Code-first mapping of the cloud entities onto the tables of the cloud database, under the
    /// table and column names the cloud SQL uses (see the DorlavexCloud create script).
    /// </summary>
    public static class CloudEntitiesModel
    {
        public static void Configure(DbModelBuilder modelBuilder)
        {
            // Tables carry the entity names ([Organisation], [Setting]).
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            modelBuilder.Entity<User>()
                .HasMany(u => u.Groups)
                .WithMany(g => g.Users)
                .Map(m => m.ToTable("UserGroup").MapLeftKey("UserID").MapRightKey("GroupID"));

            modelBuilder.Entity<EFSolution>().ToTable("Solution");
        }
    }
}
