/*
 * Times the wrapped action but logs nothing, and Create returns it for log types other than Debug
 * and Info.
 */
namespace Dorlavex.Sync.DataLoad.Logging
{
    public class NotLoggedAction : LoggedAction
    {
        public NotLoggedAction(Action action, string actionName) : base(action, actionName)
        {
        }

        protected override void LogEnd()
        {
        }

        protected override void LogStart()
        {
        }
    }
}
