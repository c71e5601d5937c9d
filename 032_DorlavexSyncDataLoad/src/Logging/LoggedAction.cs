/*
 * Wraps an action so that each run is timed and bracketed by start and end log lines, with the
 * subclass choosing the level or logging nothing. Create maps LogType.Debug and LogType.Info to
 * their subclasses and every other value to the silent one.
 */
using System.Diagnostics;
using NLog;

namespace Dorlavex.Sync.DataLoad.Logging;

public abstract class LoggedAction
{
    protected const string END_LINE = "Step {stepName} finished: {elapsed}";
    protected const string START_LINE = "Step {stepName} started";

    /// <summary>
    /// One static logger is shared by every subclass.
    /// </summary>
    protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    protected LoggedAction(Action action, string actionName)
    {
        Action = action;
        ActionName = actionName;
    }

    public string ActionName { get; }

    public TimeSpan? LastExecutionElapsed { get; private set; }

    protected Action Action { get; }

    public static LoggedAction Create(Action action, string actionName, LogType logType)
    {
        return logType == LogType.Debug
            ? new DebugLoggedAction(action, actionName)
            : logType == LogType.Info
                ? new InfoLoggedAction(action, actionName)
                : new NotLoggedAction(action, actionName);
    }

    public void Execute()
    {
        LogStart();

        var stopwatch = Stopwatch.StartNew();

        // If the action throws, the elapsed time keeps its previous value and no end line is
        // logged.
        Action();

        LastExecutionElapsed = stopwatch.Elapsed;

        LogEnd();
    }

    protected abstract void LogEnd();
    protected abstract void LogStart();
}
