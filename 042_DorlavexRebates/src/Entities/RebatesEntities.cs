/*
 * Entity Framework context over the rebate tables, with the model configured in code by
 * RebatesEntitiesModel. When a user is supplied, SaveChanges first collects the rebates touched by
 * pending adds, edits and deletes, and then queues an audit row that snapshots each of them. Those
 * audit rows are written in the same save as the changes they describe. Only the two-argument
 * constructor sets the user.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Dorlavex.Master.Models;
using Dorlavex.Rebates.Helpers;
using Shared.EF.Context;
using Shared.EF.Entities.DbContextWrappers;

namespace Dorlavex.Rebates.Entities
{
    public class RebatesEntities : DbContext, IDbContext
    {
        /// <summary>
        /// Stays null for contexts built with the parameterless constructor. AddAuditLogForRebate
        /// reads its ID, so calling that method directly on such a context throws
        /// NullReferenceException.
        /// </summary>
        private User _user;

        /// <summary>
        /// The "name=" form makes Entity Framework read the connection string with that name from
        /// configuration.
        /// </summary>
        public RebatesEntities()
            : base("name=RebatesEntities")
        {
        }

        /// <summary>
        /// Every read of this property creates a new wrapper around the same Database object.
        /// </summary>
        public IDbContextConnectionWrapper DbContextConnectionWrapper => new DbContextConnectionWrapper(Database);

        /// <summary>
        /// The model is built code-first over the RBT tables (RebatesEntitiesModel).
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) => RebatesEntitiesModel.Configure(modelBuilder);

        public virtual DbSet<RBTBracketDetail> RBTBracketDetails { get; set; }
        public virtual DbSet<RBTBracketHeader> RBTBracketHeaders { get; set; }
        public virtual DbSet<RBTBracketPeriod> RBTBracketPeriods { get; set; }
        public virtual DbSet<RBTCalculation> RBTCalculations { get; set; }
        public virtual DbSet<RBTCalculationMethod> RBTCalculationMethods { get; set; }
        public virtual DbSet<RBTMapping> RBTMappings { get; set; }
        public virtual DbSet<RBTMasterAttachment> RBTMasterAttachments { get; set; }
        public virtual DbSet<RBTMasterDetail> RBTMasterDetails { get; set; }
        public virtual DbSet<RBTMasterHeader> RBTMasterHeaders { get; set; }
        public virtual DbSet<RBTMasterRestrictExclude> RBTMasterRestrictExcludes { get; set; }
        public virtual DbSet<RBTMasterRestrictInclude> RBTMasterRestrictIncludes { get; set; }
        public virtual DbSet<RBTPostedTransaction> RBTPostedTransactions { get; set; }
        public virtual DbSet<RBTSetup> RBTSetups { get; set; }
        public virtual DbSet<RBTUnpostedTransaction> RBTUnpostedTransactions { get; set; }
        public virtual DbSet<RBTGroup> RBTGroups { get; set; }
        public virtual DbSet<RBTSchedule> RBTSchedules { get; set; }
        public virtual DbSet<RBTScheduleDatabaseBuild> RBTScheduleDatabaseBuilds { get; set; }
        public virtual DbSet<RBTCalculationMasterHeader> RBTCalculationMasterHeaders { get; set; }
        public virtual DbSet<RBTSeasonalCalendar> RBTSeasonalCalendars { get; set; }
        public virtual DbSet<RBTAuditLog> RBTAuditLogs { get; set; }
        public virtual DbSet<RBTCalculationLog> RBTCalculationLogs { get; set; }

        /// <summary>
        /// Constructor used when auditing is needed; the parameterless one leaves the user unset,
        /// so its saves record no audit entries.
        /// </summary>
        public RebatesEntities(string entityConnectionString, User user)
            : base(ProviderConnectionString(entityConnectionString))
        {
            _user = user;
        }

        /// <summary>
        /// Takes either a plain SQL connection string or an entity connection string
        /// (metadata=...;provider connection string=...); the model is code-first, so only the
        /// provider connection string is used.
        /// </summary>
        private static string ProviderConnectionString(string connectionString)
        {
            // The builder parses key=value pairs with case-insensitive keys. In an entity
            // connection string the provider part is quoted, so it parses as a single value.
            var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };

            // A plain SQL connection string has no such key and is passed through unchanged.
            return builder.ContainsKey("provider connection string")
                ? (string)builder["provider connection string"]
                : connectionString;
        }

        public IDbEntityEntryWrapper WrappedEntry(object entity) => new DbEntityEntryWrapper(Entry(entity));

        public void AddAuditLogForRebate(RBTMasterHeader rebate, bool isDeleting = false)
        {
            var model = new RBTAuditLog
            {
                CreatedAt = System.DateTime.UtcNow,
                RebateData = RebateAuditHelper.BuildAuditModel(rebate, isDeleting),
                CreatedByUserID = _user.ID
            };
            // The row is only added to the set, and it is written by the next base SaveChanges.
            RBTAuditLogs.Add(model);
        }

        /// <summary>
        ///     Save changes to the database and log any changes
        /// </summary>
        /// <param name="logChanges">Specifies whether changes will be logged (only with a user)</param>
        /// <returns>The number of state entries written to the database</returns>
        public new int SaveChanges(bool logChanges = true)
        {
            // The audit scan has to run before base.SaveChanges, because it reads entry states
            // that the save resets; the audit rows it adds are then written in the same call.
            // Because this method hides DbContext.SaveChanges with new, a call made through a
            // DbContext-typed reference skips the scan.
            if (logChanges && _user != null)
            {
                CheckForRebateChangesAndLog();
            }
            return base.SaveChanges();
        }

        //Iterate through all the changed/modified entities and if a rebate object create an audit log
        private void CheckForRebateChangesAndLog()
        {
            // A set makes sure a rebate touched by several entries gets only one audit row.
            var rebateList = new HashSet<int>();
            foreach (var entry in ChangeTracker.Entries())
            {
                int? rebateID = null;
                if (entry.State == EntityState.Added || entry.State == EntityState.Deleted
                    || entry.State == EntityState.Modified)
                {
                    var type = entry.Entity.GetType().Name;
                    // For entries that are not newly added, the type is matched by its base type's
                    // name, which expects a loaded entity to be a generated subclass such as a
                    // proxy. A plain instance in the Modified or Deleted state would match on its
                    // base type instead, and no case would apply.
                    if (entry.State != EntityState.Added)
                    {
                        type = entry.Entity.GetType().BaseType.Name;
                    }

                    switch (type)
                    {
                        case "RBTBracketDetail":
                            var masterDetailID = (entry.Entity as RBTBracketDetail).MasterDetailID;
                            // Find checks the tracked entities first and then queries the
                            // database, so this step may cost a round trip.
                            var rbtMasterDetail = RBTMasterDetails.Find(masterDetailID);
                            if (rbtMasterDetail != null)
                            {
                                rebateID = rbtMasterDetail.MasterHeaderID;
                            }
                            break;

                        case "RBTBracketHeader":
                            // When the navigation property is not loaded or not set, no rebate is
                            // recorded for this entry.
                            rebateID = (entry.Entity as RBTBracketHeader).RBTMasterDetail?.MasterHeaderID;
                            break;

                        case "RBTMasterAttachment":
                            rebateID = (entry.Entity as RBTMasterAttachment).MasterHeaderID;
                            break;

                        case "RBTMasterDetail":
                            // A deleted detail does not mark its rebate here.
                            if (entry.State != EntityState.Deleted)
                            {
                                rebateID = (entry.Entity as RBTMasterDetail).MasterHeaderID;
                            }
                            break;

                        case "RBTMasterHeader":
                            if (entry.State != EntityState.Deleted)
                            {
                                rebateID = (entry.Entity as RBTMasterHeader).ID;
                            }
                            break;

                        case "RBTMasterRestrictExclude":
                            rebateID = (entry.Entity as RBTMasterRestrictExclude).MasterHeaderID;
                            break;

                        case "RBTMasterRestrictInclude":
                            rebateID = (entry.Entity as RBTMasterRestrictInclude).MasterHeaderID;
                            break;

                        case nameof(RBTSetup):
                            if (entry.State != EntityState.Deleted)
                            {
                                // A change to a setup marks every rebate that uses it.
                                foreach (var rebate in (entry.Entity as RBTSetup).RBTMasterHeaders)
                                {
                                    rebateList.Add(rebate.ID);
                                }
                            }
                            break;
                    }
                }
                if (rebateID != null)
                {
                    rebateList.Add((int)rebateID);
                }
            }

            foreach (var rebateID in rebateList)
            {
                var rebate = RBTMasterHeaders.Find(rebateID);
                // Rebates that cannot be found, or that have no setup, get no audit row.
                if (rebate != null && rebate.RBTSetup != null)
                {
                    AddAuditLogForRebate(rebate);
                }
            }
        }
    }
}
