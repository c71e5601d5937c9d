using System;
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Client
{
    internal static class TaskBasedDispatcherExtensions
    {
        /// <summary>
        /// Raises a plain EventHandler (one that carries no data) without waiting for it.
        /// </summary>
        public static void DispatchAndForget(this ITaskBasedDispatcher dispatcher, Maybe<EventHandler> maybeEventHandler)
        {
            dispatcher.DispatchAndForget(maybeEventHandler, EventArgs.Empty);
        }
    }
}
