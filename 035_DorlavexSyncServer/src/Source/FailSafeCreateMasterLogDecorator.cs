/*
 * Runs the wrapped termination handler, then sends the master log API a log-sync record built from
 * the session's source log. Any exception from reading the log or calling the API is logged as an
 * NLog warning and to the application error logger, then swallowed. Exceptions from the wrapped
 * handler sit outside the try block and propagate, so a failed termination sends no log sync.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Logging.Logger.ApplicationErrors;
using System;

namespace Dorlavex.Sync.Server.Source
{
    public class FailSafeCreateMasterLogDecorator<TCommand> : ICommandHandler<TCommand>
        where TCommand : ISourceSessionTerminationCommand
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public FailSafeCreateMasterLogDecorator(
            ICommandHandler<TCommand> decoratee,
            ISessionLogReadOnlyRepository<EFSourceLog> sourceLogReadOnlyRepository,
            ILogSyncAPI logSyncAPI,
            IApplicationErrorLogger applicationErrorLogger)
        {
            Decoratee = decoratee;
            SourceLogReadOnlyRepository = sourceLogReadOnlyRepository;
            LogSyncAPI = logSyncAPI;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        private ICommandHandler<TCommand> Decoratee { get; }

        private ISessionLogReadOnlyRepository<EFSourceLog> SourceLogReadOnlyRepository { get; }

        private ILogSyncAPI LogSyncAPI { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        public void Handle(TCommand command)
        {
            Decoratee.Handle(command);

            try
            {
                // Read only after the decoratee has run, so the record reflects the state that
                // handler left. Uses the log given by SourceLogID when set, otherwise the latest
                // log for SourceID.
                var logSync = LogSync.CreateFrom(SourceLogReadOnlyRepository.GetSpecifiedLogOrGetLatest(command.SourceLogID, command.SourceID));

                // A null, empty or whitespace-only key leaves whatever CreateFrom put in
                // SyncLogFileKey.
                if (!string.IsNullOrWhiteSpace(command.LogFilePartialKey))
                {
                    logSync.SyncLogFileKey = command.LogFilePartialKey;
                }

                LogSyncAPI.Create(logSync);
            }
            catch (Exception e)
            {
                Logger.Warn(e);

                ApplicationErrorLogger.LogException(e);
            }
        }
    }
}
