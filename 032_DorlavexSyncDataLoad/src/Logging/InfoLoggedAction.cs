/*
 * Writes the wrapped action's start and end lines at NLog info level, with the end line carrying
 * the elapsed time of the last run.
 */
namespace Dorlavex.Sync.DataLoad.Logging
{
    public class InfoLoggedAction : LoggedAction
    {
        public InfoLoggedAction(Action action, string actionName) : base(action, actionName)
        {
        }

        protected override void LogEnd()
        {
            Logger.Info(END_LINE, ActionName, LastExecutionElapsed);
        }

        protected override void LogStart()
        {
            Logger.Info(START_LINE, ActionName);
        }
    }
}
