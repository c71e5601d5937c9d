/*
 * Carries what ending a source sync needs: source ID, termination mode, upload session and source
 * log IDs that default to None rather than null, plus ad hoc and log-file key values.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server.Source.SyncEnd
{
    public class SyncEndCommand : ISourceSessionTerminationCommand
    {
        public TerminationMode Mode { get; set; }

        public int SourceID { get; set; }

        public Maybe<long> UploadSessionID { get; set; } = Maybe<long>.None;

        public Maybe<int> SourceLogID { get; set; } = Maybe<int>.None;


        public bool IsAdhoc { get; set; }

        public string LogFilePartialKey { get; set; }
    }
}
