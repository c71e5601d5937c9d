using System.Diagnostics;

namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// The activity source of the rebates module. Activities are named "Class.Method"; when nothing
    /// listens to the source no activity is created and null is returned, which using accepts.
    /// </summary>
    public static class Tracing
    {
        public const string ActivitySourceName = "Dorlavex.Rebates";

        public static readonly ActivitySource ActivitySource = new ActivitySource(ActivitySourceName);

        public static Activity StartActivity(string className, string methodName)
        {
            return ActivitySource.StartActivity($"{className}.{methodName}");
        }

        public static Activity StartActivityWithMethodName(string className, string methodName)
        {
            return StartActivity(className, methodName);
        }
    }
}
