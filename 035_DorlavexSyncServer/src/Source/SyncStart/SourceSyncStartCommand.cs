/*
 * Immutable input for starting a source sync. It holds the source and user, the client's start
 * request, who initiated the sync, and the start mode, which decides whether the handler creates
 * an upload session and whether it cleans up parts.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.Server.Source.SyncStart
{
    public class SourceSyncStartCommand
    {
        public SourceSyncStartCommand(int sourceID, int userID, SourceStartRequest sourceStartRequest, SourceSessionStartMode sourceSessionStartMode, string initiatedBy)
        {
            SourceID = sourceID;
            UserID = userID;
            SourceStartRequest = sourceStartRequest;
            SourceSessionStartMode = sourceSessionStartMode;
            InitiatedBy = initiatedBy;
        }

        public int SourceID { get; }

        public int UserID { get; }

        public SourceStartRequest SourceStartRequest { get; }

        public SourceSessionStartMode SourceSessionStartMode { get; }

        public string InitiatedBy { get; }
    }
}
