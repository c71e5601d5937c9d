/*
 * Wraps each NLog logger passed to Create in a new UnifiedLogger, and every one shares the
 * application error logger given to the constructor.
 */
using NLog;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Master.Contexts.Logging.Unified;

public class UnifiedLoggerProvider : IUnifiedLoggerProvider
{
    private IApplicationErrorLogger LogContext { get; }
  
    public UnifiedLoggerProvider(IApplicationErrorLogger logContext)
    {
        this.LogContext = logContext;
    }

    public IUnifiedLogger Create(NLog.ILogger nlogInstance) {
        return new UnifiedLogger(nlogInstance, LogContext);
    }
}
