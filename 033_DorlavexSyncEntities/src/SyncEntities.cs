/*
 * Entity Framework 6 context for the sync database, giving each table a virtual DbSet and wrapping
 * connections, entries and transactions in shared wrapper types. OnModelCreating adds
 * relationships that conventions alone miss: required links with explicit foreign keys,
 * one-to-zero-or-one links with named key columns, and one non-cascading delete.
 */
namespace Dorlavex.Sync.Entities
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using Shared.EF.Entities.DbContextWrappers;

    public class SyncEntities : DbContext, ISyncEntities
    {
        /// <summary>
        /// Passing null to SetInitializer turns off Entity Framework's database creation and model
        /// checks, so the schema must already exist.
        /// </summary>
        public SyncEntities(string syncConnectionString) : base(syncConnectionString)
        {
            Database.SetInitializer<SyncEntities>(null);
        }

        /// <summary>
        /// A new wrapper is created on each access.
        /// </summary>
        public IDbContextConnectionWrapper DbContextConnectionWrapper => new DbContextConnectionWrapper(Database);

        /// <summary>
        /// For derived contexts; since the context owns the connection, disposing the context also
        /// disposes it.
        /// </summary>
        protected SyncEntities(DbConnection connection) : base(connection, contextOwnsConnection: true) { }

        /// <summary>
        /// Virtual, so derived classes or test doubles can replace the sets.
        /// </summary>
        public virtual DbSet<Column> Columns { get; set; }
        public virtual DbSet<EFItem> EFItems { get; set; }
        public virtual DbSet<EFItemLog> EFItemLogs { get; set; }
        public virtual DbSet<LogEntry> LogEntries { get; set; }
        public virtual DbSet<EFPart> EFParts { get; set; }
        public virtual DbSet<EFSource> EFSources { get; set; }
        public virtual DbSet<EFSourceLog> EFSourceLogs { get; set; }
        public virtual DbSet<SourceOwner> SourceOwners { get; set; }
        public virtual DbSet<EFSyncScript> EFSyncScripts { get; set; }
        public virtual DbSet<EFStagingItemTemplate> EFStagingItemTemplates { get; set; }
        public virtual DbSet<EFSyncScriptHistory> EFSyncScriptHistories { get; set; }
        public virtual DbSet<SyncScriptLog> SyncScriptLogs { get; set; }
        public virtual DbSet<EFSyncViewHistory> EFSyncViewHistories { get; set; }
        public virtual DbSet<EFItemProcessingTask> ItemProcessingTasks { get; set; }
        public virtual DbSet<EFSourceProcessingTask> SourceProcessingTasks { get; set; }
        public virtual DbSet<EFUploadSession> UploadSessions { get; set; }
        public virtual DbSet<EFUploadSessionEvent> UploadSessionEvents { get; set; }
        public virtual DbSet<EFItemUploadSession> ItemUploadSessions { get; set; }
        public virtual DbSet<EFUploadSessionIssue> UploadSessionIssues { get; set; }

        /// <summary>
        /// Wraps the change-tracking entry so callers can read or set entity state through the
        /// shared interface.
        /// </summary>
        public Shared.EF.Context.IDbEntityEntryWrapper WrappedEntry(object entity)
        {
            return new Shared.EF.Context.DbEntityEntryWrapper(Entry(entity));
        }

        /// <summary>
        /// Explicit implementation giving the shared interface the base context's Database.
        /// </summary>
        Database Shared.EF.Context.IDbContext.Database => Database;

        /// <summary>
        /// Ending the wrapped transaction is left to the caller.
        /// </summary>
        public IDbContextTransactionWrapper BeginTransaction()
        {
            return new DbContextTransactionWrapper(Database.BeginTransaction());
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each sync view history row needs an item, referenced through SyncViewID.
            modelBuilder.Entity<EFItem>()
                .HasMany(e => e.SyncViewHistories)
                .WithRequired(e => e.Item)
                .HasForeignKey(e => e.SyncViewID);

            modelBuilder.Entity<EFSyncScript>()
                .HasMany(e => e.SyncScriptHistories)
                .WithRequired(e => e.SyncScript)
                .HasForeignKey(e => e.ScriptID);

            modelBuilder.Entity<EFSourceLog>()
                .Property(e => e.ClientVersion)
                .IsUnicode(false);

            // Deleting a source log does not cascade to its item logs.
            modelBuilder.Entity<EFSourceLog>()
                .HasMany(e => e.ItemLogs)
                .WithRequired(e => e.SourceLog)
                .WillCascadeOnDelete(false);

            // A source log may have an upload session; each session requires a source log, held in
            // its SourceLogID column.
            modelBuilder.Entity<EFSourceLog>()
                .HasOptional(sourceLog => sourceLog.UploadSession)
                .WithRequired(uploadSession => uploadSession.SourceLog)
                .Map(config =>
                {
                    config.MapKey("SourceLogID");
                });

            // Each item processing task requires an item upload session, stored in its
            // ItemUploadSessionID column.
            modelBuilder.Entity<EFItemUploadSession>()
                .HasOptional(itemUploadSession => itemUploadSession.ItemProcessingTask)
                .WithRequired(task => task.ItemUploadSession)
                .Map(config =>
                {
                    config.MapKey("ItemUploadSessionID");
                });

            // Each source processing task requires an upload session, stored in its
            // UploadSessionID column.
            modelBuilder.Entity<EFUploadSession>()
                .HasOptional(uploadSession => uploadSession.SourceProcessingTask)
                .WithRequired(task => task.UploadSession)
                .Map(config =>
                {
                    config.MapKey("UploadSessionID");
                });

            modelBuilder.Entity<EFStagingItemTemplate>()
                .HasRequired(t => t.SyncScript)
                .WithMany()
                .HasForeignKey(c => c.ScriptID);

            modelBuilder.Entity<EFSyncScript>()
                .HasMany(ss => ss.StagingItemTemplate)
                .WithRequired(t => t.SyncScript)
                .HasForeignKey(t => t.ScriptID);
        }
    }
}
