/*
 * Entity Framework 6 context over the fs tables, with one DbSet per entity type and, through
 * IFSEntities, wrappers for its connection and entity entries. Handlers receive these DbSets and
 * stage adds and removals on them. The context writes those changes when it saves.
 */
using Dorlavex.FS.Entities;
using Shared.EF.Context;
using System.Data.Entity;
using Shared.EF.Entities.DbContextWrappers;

namespace Dorlavex.FS.Entities
{
    public class FSEntities : DbContext, IFSEntities
    {
        public FSEntities(string masterConnectionString)
            : base(masterConnectionString)
        {
            // Passing null turns off database initialization, so the context never tries to create
            // or migrate the schema and works against the existing tables.
            System.Data.Entity.Database.SetInitializer<FSEntities>(null);
        }

        /// <summary>
        /// Builds a new wrapper over Database on each access.
        /// </summary>
        public IDbContextConnectionWrapper DbContextConnectionWrapper => new DbContextConnectionWrapper(Database);

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // EF6 maps decimals as (18,2) by default, which would keep only two decimal places of
            // a rate such as 1.234567.
            modelBuilder.Entity<EFExchangeRate>()
                .Property(e => e.Rate)
                .HasPrecision(18, 6);
        }

        /// <summary>
        /// Uses DbContext's default connection lookup by context name and skips the initializer
        /// call; being internal, it is only reachable inside this assembly.
        /// </summary>
        internal FSEntities()
        {
        }

        public IDbEntityEntryWrapper WrappedEntry(object entity) =>
            new DbEntityEntryWrapper(Entry(entity));
        
        public virtual DbSet<EFBudgetMapping> BudgetMappings { get; set; }

        public virtual DbSet<EFBudgetMappingStatisticalStream> BudgetMappingStatisticalStreams { get; set; }

        public virtual DbSet<EFCustomSortOrder> CustomSortOrder { get; set; }

        public virtual DbSet<EFStatementDetail> StatementDetails { get; set; }

        public virtual DbSet<EFStatementLayout> StatementLayouts { get; set; }

        public virtual DbSet<EFStatement> Statements { get; set; }

        public virtual DbSet<EFFinancialYearBand> FinancialYearBands { get; set; }

        public virtual DbSet<EFFinancialCurrency> FinancialCurrency { get; set; }
        
        public virtual DbSet<EFExchangeRate> ExchangeRates { get; set; }
        
        public virtual DbSet<EFRetainedEarning> RetainedEarnings { get; set; }
        
        public virtual DbSet<EFRetainedEarningMapping> RetainedEarningMappings { get; set; }

        /// <summary>
        /// Explicit implementation that hands the context's Database to callers that go through
        /// IDbContext.
        /// </summary>
        System.Data.Entity.Database IDbContext.Database => Database;
    }
}
