/*
 * Times a synchronous action or function, or an awaited task, with a Stopwatch, then logs at Debug
 * level using the caller's message template and arguments, with the elapsed time pushed as an
 * "elapsed" scope property. Only completed work is logged: if the work throws, the exception
 * passes through and nothing is written. The generic overloads return the work's result after
 * logging.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using NLog;

namespace Dorlavex.Sync.Processing.Util
{
    public static class TimingUtils
    {
        public static void Time(ILogger logger, Action action, string messageTemplate, params object[] arguments)
        {
            var sw = Stopwatch.StartNew();

            action();

            LogDuration(sw.Elapsed, logger, messageTemplate, arguments);
        }

        public static T Time<T>(ILogger logger, Func<T> func, string messageTemplate, params object[] arguments)
        {
            var sw = Stopwatch.StartNew();

            var result = func();

            LogDuration(sw.Elapsed, logger, messageTemplate, arguments);

            return result;
        }

        public static async Task TimeAsync(ILogger logger, Func<Task> func, string messageTemplate, params object[] arguments)
        {
            var stopwatch = Stopwatch.StartNew();

            await func();

            LogDuration(stopwatch.Elapsed, logger, messageTemplate, arguments);
        }

        public static async Task<T> TimeAsync<T>(ILogger logger, Func<Task<T>> func, string messageTemplate, params object[] arguments)
        {
            var stopwatch = Stopwatch.StartNew();

            var value = await func();

            LogDuration(stopwatch.Elapsed, logger, messageTemplate, arguments);

            return value;
        }

        private static void LogDuration(TimeSpan elapsed, ILogger logger, string messageTemplate, params object[] arguments)
        {
            // The property applies only to this one Debug call and is removed when the using block
            // disposes it.
            using (ScopeContext.PushProperty("elapsed", elapsed))
            {
                logger.Debug(messageTemplate, arguments);
            }
        }
    }
}
