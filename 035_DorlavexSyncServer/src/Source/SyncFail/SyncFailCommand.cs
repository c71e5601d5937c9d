/*
 * Command data for failing a source sync session. SourceLogID and UploadSessionID default to
 * Maybe.None rather than null, and an unset SourceLogID makes the termination decorators fall back
 * to the latest log for SourceID.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server.Source.SyncFail
{
    public class SyncFailCommand : ISourceSessionTerminationCommand
    {
        public TerminationMode Mode { get; set; }

        public int SourceID { get; set; }

        public Maybe<int> SourceLogID { get; set; } = Maybe<int>.None;

        public string Message { get; set; }

        public bool IsAdhoc { get; set; }

        public Maybe<long> UploadSessionID { get; set; } = Maybe<long>.None;

        public string LogFilePartialKey { get; set; }
    }
}
