using System.Diagnostics;

namespace Shared.Logging.Instrumentation
{
    /// <summary>
    /// The application's activity source. Activities are only created while something (e.g. an
    /// OpenTelemetry tracer provider) listens to <see cref="ActivitySourceName"/>; otherwise the
    /// Start methods return null, which a using statement accepts.
    /// </summary>
    public static class Tracing
    {
        public const string ActivitySourceName = "Dorlavex";

        public static readonly ActivitySource ActivitySource = new ActivitySource(ActivitySourceName);

        /// <summary>
        /// An activity named "Class.Method".
        /// </summary>
        public static Activity StartActivity(string className, string methodName)
        {
            return ActivitySource.StartActivity($"{className}.{methodName}");
        }

        public static Activity StartActivityWithMethodName(string className, string methodName) => StartActivity(className, methodName);
    }
}
