using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Raises event handlers on a chosen task scheduler (the UI's), either awaited or not.
    /// </summary>
    public interface ITaskBasedDispatcher
    {
        void DispatchAndForget<TEventArgs>(Maybe<EventHandler<TEventArgs>> maybeEventHandler, TEventArgs eventArg);

        Task DispatchAsync<TEventArgs>(Maybe<EventHandler<TEventArgs>> maybeEventHandler, TEventArgs eventArg);

        void DispatchAndForget(Maybe<EventHandler> maybeEventHandler, EventArgs eventArg);

        Task DispatchAsync(Maybe<EventHandler> maybeEventHandler, EventArgs eventArg);
    }
}
