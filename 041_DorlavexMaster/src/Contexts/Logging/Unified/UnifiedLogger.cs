/*
 * Forwards each warning, error and exception to both an NLog logger and an application error
 * logger, tagging the second with a category string.
 */
using System;
using NLog;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.Master.Contexts.Logging.Unified;

public class UnifiedLogger : IUnifiedLogger
{
    public UnifiedLogger(NLog.ILogger nLogSink, IApplicationErrorLogger logContextSink)
    {
        this.NLogSink = nLogSink;
        LogContextSink = logContextSink;
    }
    private NLog.ILogger NLogSink { get; }
    private IApplicationErrorLogger LogContextSink { get; }
    public void LogWarning(string message)
    {
        NLogSink.Warn(message);
        // Warnings also go through LogError and are told apart only by the "WARNING" label.
        LogContextSink.LogError(message, "WARNING");
    }

    public void LogError(string message)
    {
        NLogSink.Error(message);
        LogContextSink.LogError(message, "ERROR");
    }

    public void LogException(string message, Exception exception)
    {
        NLogSink.Error(exception, message);
        // Only NLog receives the message text; the application error logger gets the exception and
        // the label.
        LogContextSink.LogException(exception, "EXCEPTION");
    }
}
