/*
 * Writes the wrapped action's start and end lines at NLog debug level, with the end line carrying
 * the elapsed time of the last run.
 */
namespace Dorlavex.Sync.DataLoad.Logging
{
    public class DebugLoggedAction : LoggedAction
    {
        public DebugLoggedAction(Action action, string actionName) : base(action, actionName)
        {
        }

        protected override void LogEnd()
        {
            Logger.Debug(END_LINE, ActionName, LastExecutionElapsed);
        }

        protected override void LogStart()
        {
            Logger.Debug(START_LINE, ActionName);
        }
    }
}
