using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Shared.Logging.Instrumentation
{
    public static class ActivitySourceExtensions
    {
        /// <summary>
        /// An activity named "Class.Method", the method being the caller's.
        /// </summary>
        public static Activity StartActivityWithClassName(this ActivitySource source, string className, [CallerMemberName] string methodName = "")
        {
            return source.StartActivity($"{className}.{methodName}");
        }

        public static Activity StartActivityWithMethodName(this ActivitySource source, [CallerMemberName] string methodName = "")
        {
            return source.StartActivity(methodName);
        }

        public static Activity StartActivityWithName(this ActivitySource source, string name, IEnumerable<KeyValuePair<string, object>> tags = null)
        {
            return source.StartActivity(name, ActivityKind.Internal, default(ActivityContext), tags);
        }

        /// <summary>
        /// Starts a new trace: the activity has no parent even when another activity is current
        /// (e.g. a background job started from a request).
        /// </summary>
        public static Activity StartRootActivity(this ActivitySource source, string name, ActivityKind kind = ActivityKind.Internal, IEnumerable<KeyValuePair<string, object>> tags = null)
        {
            var previous = Activity.Current;
            Activity.Current = null;
            try
            {
                return source.StartActivity(name, kind, default(ActivityContext), tags);
            }
            finally
            {
                if (Activity.Current == null)
                    Activity.Current = previous;
            }
        }
    }
}
