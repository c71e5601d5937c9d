/*
 * Full data surface of the sync database, with one DbSet per table covering items, sources,
 * columns, logs, scripts and their histories, parts, owners, processing tasks and upload sessions.
 * It adds disposal to the transaction-capable context contract, so callers can hold the context in
 * a using block and code against this interface rather than the concrete Entity Framework class.
 */
using System.Data.Entity;

namespace Dorlavex.Sync.Entities
{
    public interface ISyncEntities : ISyncDbContext, System.IDisposable
    {
        DbSet<EFItem> EFItems { get; set; }
        DbSet<EFSource> EFSources { get; set; }
        DbSet<Column> Columns { get; set; }
        DbSet<EFItemLog> EFItemLogs { get; set; }
        DbSet<EFSourceLog> EFSourceLogs { get; set; }
        DbSet<EFSyncScript> EFSyncScripts { get; set; }
        DbSet<EFStagingItemTemplate> EFStagingItemTemplates { get; set; }
        DbSet<SyncScriptLog> SyncScriptLogs { get; set; }
        DbSet<LogEntry> LogEntries { get; set; }
        DbSet<EFPart> EFParts { get; set; }
        DbSet<SourceOwner> SourceOwners { get; set; }
        DbSet<EFSyncScriptHistory> EFSyncScriptHistories { get; set; }
        DbSet<EFSyncViewHistory> EFSyncViewHistories { get; set; }
        DbSet<EFItemProcessingTask> ItemProcessingTasks { get; set; }
        DbSet<EFSourceProcessingTask> SourceProcessingTasks { get; set; }
        DbSet<EFUploadSession> UploadSessions { get; set; }
        DbSet<EFUploadSessionEvent> UploadSessionEvents { get; set; }
        DbSet<EFItemUploadSession> ItemUploadSessions { get; set; }
        DbSet<EFUploadSessionIssue> UploadSessionIssues { get; set; }
    }
}
