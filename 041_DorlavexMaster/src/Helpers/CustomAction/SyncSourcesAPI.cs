using System;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Services;
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Master.Helpers.CustomAction
{
    /// <summary>
    /// Source-level sync for custom actions: sources are found by name, sessions are started as
    /// ad hoc API sessions and ended, failed, cancelled or processed on the organisation's sync
    /// database, and log lines go to the source's sync log.
    /// </summary>
    public class SyncSourcesAPI : ISyncSourcesAPI
    {
        public SyncSourcesAPI(SyncAPI sync, IInterimSourceRepository interimSourceRepository, bool isAdHoc)
        {
            Sync = sync;
            InterimSourceRepository = interimSourceRepository;
            IsAdHoc = isAdHoc;
        }

        private SyncAPI Sync { get; }
        private IInterimSourceRepository InterimSourceRepository { get; }
        private bool IsAdHoc { get; }

        public void Cancel(string sourceName)
        {
            Sync.MasterContext.Sources.Sync_Cancel(GetSourceID(sourceName));
        }

        public void Cancel(string sourceName, string message)
        {
            Sync.MasterContext.Sources.Sync_Cancel(GetSourceID(sourceName), message);
        }

        /// <summary>
        /// A source of that name that already exists is left as it is; a new one without a type
        /// gets the default type.
        /// </summary>
        public void Create(string sourceName, string type = null)
        {
            if (Sync.MasterContext.Sources.TryGetByName(sourceName) != null)
            {
                return;
            }

            Sync.MasterContext.Sources.Create(new SourceDto
            {
                Name = sourceName,
                Type = type
            });
        }

        public void Delete(string sourceName)
        {
            Sync.MasterContext.Sources.Delete(GetSourceID(sourceName), fromCA: true);
        }

        public void End(string sourceName)
        {
            Log(sourceName, Sync.LogSeverities.INFO, $"Ending sync session for source '{sourceName}'.");
            Sync.MasterContext.Sources.Sync_End(GetSourceID(sourceName), IsAdHoc);
        }

        public void Fail(string sourceName, string message)
        {
            Log(sourceName, Sync.LogSeverities.ERROR, $"Sync session failed for source '{sourceName}' with message: {message}");
            Sync.MasterContext.Sources.Sync_Fail(GetSourceID(sourceName), message, IsAdHoc);
        }

        public void Log(string sourceName, string severity, string message)
        {
            Sync.MasterContext.SyncLogEntries.Create(new LogEntryDto
            {
                SourceID = GetSourceID(sourceName),
                Severity = severity,
                Detail = message,
                Time = DateTime.UtcNow
            });
        }

        public void Process(string sourceName)
        {
            Log(sourceName, Sync.LogSeverities.INFO, $"Processing source '{sourceName}'.");
            Sync.MasterContext.Sources.Sync_Process(GetSourceID(sourceName));
        }

        public void Start(string sourceName)
        {
            Sync.MasterContext.Sources.CustomActionsSyncStart(GetSourceID(sourceName), new SourceStartRequest());
            Log(sourceName, Sync.LogSeverities.INFO, $"Starting sync session for source '{sourceName}'.");
        }

        /// <summary>
        /// Throws when no source has that name.
        /// </summary>
        private int GetSourceID(string sourceName) => InterimSourceRepository.GetByName(sourceName).ID;
    }
}
