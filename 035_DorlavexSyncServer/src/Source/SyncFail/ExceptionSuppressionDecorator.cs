/*
 * Wraps the sync-fail handler so that any exception it throws is logged as an NLog warning and to
 * the application error logger, then swallowed. Callers of Handle never see a failure, so the call
 * alone does not tell them whether the fail command took effect.
 */
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.Logging.Logger.ApplicationErrors;
using System;

namespace Dorlavex.Sync.Server.Source.SyncFail
{
    public class ExceptionSuppressionDecorator : ICommandHandler<SyncFailCommand>
    {      
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public ExceptionSuppressionDecorator(
            ICommandHandler<SyncFailCommand> decoratee, 
            IApplicationErrorLogger applicationErrorLogger)
        {
            Decoratee = decoratee;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        private ICommandHandler<SyncFailCommand> Decoratee { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        public void Handle(SyncFailCommand command)
        {
            try
            {
                Decoratee.Handle(command);
            }
            catch (Exception e)
            {
                Logger.Warn(e);

                ApplicationErrorLogger.LogException(e);
            }
        }
    }
}
