/*
 * When processing of a sync item fails, marks the item as failed with the exception message
 * prefixed by "Server side error:". It then records the exception in the application error log.
 * Each step has its own try/catch that falls back to the NLog class logger, so a failure in
 * marking the item does not stop the error-log attempt. Neither failure escapes the handler.
 */
using System;
using NLog;
using Dorlavex.Sync.Processing.Events;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    public class SyncItemFailedProcessingEventHandler
        : IEventHandler
    {
        /// <summary>
        /// Static NLog logger, used as the last resort when the database-backed steps throw.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SyncItemFailedProcessingEventHandler(IAppContext appContext, Lazy<IApplicationErrorLogger> lazyErrorLogger)
        {
            AppContext = appContext;
            LazyErrorLogger = lazyErrorLogger;
        }

        private IAppContext AppContext { get; }

        /// <summary>
        /// Lazy delays building the error logger until the second step, so a failure while
        /// constructing it is also caught there.
        /// </summary>
        private Lazy<IApplicationErrorLogger> LazyErrorLogger { get; }

        public void Handle(IEvent theEvent) => Handle(theEvent as SyncItemFailedProcessingEvent);

        private void Handle(SyncItemFailedProcessingEvent itemFailedProcessingEvent)
        {
            try
            {
                AppContext.Master.Items.Sync_Fail(
                    itemFailedProcessingEvent.ItemID,
                    $"Server side error: {itemFailedProcessingEvent.Exception.GetMessage(true, true)}");
            }
            catch (Exception failEx)
            {
                Logger.Error(failEx, "Unexpected exception occurred during Sync_Fail.");
            }

            // Something might have gone wrong with the database while trying to log the sync errors.
            // Don't create an error so it silently dies
            try
            {
                LazyErrorLogger.Value.LogException(itemFailedProcessingEvent.Exception, "EXCEPTION");
            }
            catch (Exception errEx)
            {
                Logger.Error(errEx, "Unexpected exception occurred during when attempting to log exception.");
            }
        }
    }
}
