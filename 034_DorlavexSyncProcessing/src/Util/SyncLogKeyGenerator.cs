/*
 * Builds a storage key for a source log from the source ID, the start date's year and month, and a
 * session GUID.
 */
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Settings;
using Shared.GuidProvider;

namespace Dorlavex.Sync.Processing.Util
{
    public class SyncLogKeyGenerator : ISyncLogKeyGenerator
    {
        private readonly bool _isClassicSyncProcessing;
        private readonly IGuidProvider _guidProvider;

        public SyncLogKeyGenerator(SyncProcessingStrategy processingStrategy, IGuidProvider guidProvider)
        {
            _isClassicSyncProcessing = processingStrategy == SyncProcessingStrategy.Classic;
            _guidProvider = guidProvider;
        }

        public string GenerateKey(EFSourceLog sourceLog)
        {
            // Classic processing, or a log without an upload session, gets a fresh GUID; otherwise
            // the session's GUID is reused. For example, source 7 in month 3 gives
            // "7/{year}/3/{guid}", since months are not zero-padded.
            var sessionId = _isClassicSyncProcessing || sourceLog.UploadSession == null
                ? _guidProvider.NewGuid()
                : sourceLog.UploadSession.SessionGuid;

            var date = sourceLog.StartDate;
            return $"{sourceLog.Source.ID}/{date.Year}/{date.Month}/{sessionId}";
        }
    }
}
