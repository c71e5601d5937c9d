/*
 * A disposable syncer with three async stages: prepare, start and complete. Each stage returns a
 * SourceSyncerStatus, and events report progress, item index changes, exceptions, cancellation and
 * completion.
 */
using System;
using System.Threading.Tasks;
using Dorlavex.Sync.Client.ParametersProvider;

namespace Dorlavex.Sync.Client
{
    public interface ISourceSyncer: IDisposable
    {
        Task<SourceSyncerStatus> PrepareAsync(Uri serviceUrl, string serverSourceName);

        /// <summary>
        /// The only stage that takes the parameters provider.
        /// </summary>
        Task<SourceSyncerStatus> StartAsync(IParametersProvider parametersProvider);

        Task<SourceSyncerStatus> CompleteAsync(IServiceLogsProvider serviceLogsProvider);

        event EventHandler Cancelled;

        event EventHandler Completed;

        event EventHandler<DoubleArg> CurrentActionProgressChanged;

        event EventHandler CurrentActionProgressIsIndeterminate;

        event EventHandler<NullableIntPairArg> CurrentItemIndexChanged;

        event EventHandler<ExceptionArg> ExceptionOccurred;

        event EventHandler<DoubleArg> ProgressChanged;
    }
}
