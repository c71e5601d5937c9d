/*
 * Each helper runs the given action, then returns a fixed result: true from HandleException and
 * false from PropagateException.
 */
using System;

namespace Dorlavex.Sync.Processing.Util
{
    public static class ExceptionFilter
    {
        public static bool HandleException(Action action)
        {
            action();

            return true;
        }

        public static bool PropagateException(Action action)
        {
            action();

            return false;
        }
    }
}
