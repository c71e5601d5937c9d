using CSharpFunctionalExtensions;
using Shared.CQS;

namespace Dorlavex.Sync.Server.Source
{
    /// <summary>
    /// A command that ends a source's sync session (SyncEndCommand, SyncFailCommand).
    /// </summary>
    public interface ISourceSessionTerminationCommand : ICommand
    {
        TerminationMode Mode { get; }

        int SourceID { get; }

        /// <summary>
        /// None: the source's latest log.
        /// </summary>
        Maybe<int> SourceLogID { get; }

        bool IsAdhoc { get; }

        string LogFilePartialKey { get; }
    }
}
