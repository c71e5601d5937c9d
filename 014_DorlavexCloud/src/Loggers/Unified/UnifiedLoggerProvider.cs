/*
 * Gives every UnifiedLogger it creates the same log context, paired with whichever NLog logger the
 * caller passes to Create.
 */
namespace Dorlavex.Cloud.Loggers.Unified
{
    public class UnifiedLoggerProvider
    {
        private Contexts.ILogContext LogContext { get; }
        public UnifiedLoggerProvider(Contexts.ILogContext logContext)
        {
            LogContext = logContext;
        }

        public UnifiedLogger Create(NLog.ILogger nlogInstance)
        {
            return new UnifiedLogger(nlogInstance, LogContext);
        }
        
    }
}
