using CSharpFunctionalExtensions;
using System;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// An implementation of <see cref="ITaskBasedDispatcher"/> that uses <see cref="TaskFactory"/> directly
    /// to invoke <see cref="EventHandler{TEventArgs}"/>.
    /// </summary>
    internal class TaskBasedDispatcher : ITaskBasedDispatcher
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="TaskBasedDispatcher"/> with the
        /// given task scheduler.
        /// </summary>
        /// <param name="taskScheduler">
        /// The task scheduler used to execute the tasks to which <see cref="EventHandler{TEventArgs}"/>
        /// are to be invoked.
        /// </param>
        public TaskBasedDispatcher(TaskScheduler taskScheduler)
        {
            // Every handler runs on this scheduler. Passing a UI scheduler puts handler code on
            // the UI thread.
            TaskScheduler = taskScheduler;
        }
        
        private TaskScheduler TaskScheduler { get; }

        /// <summary>
        /// Dispatches an asynchronous call for <see cref="EventHandler{TEventArgs}"/> without waiting for its completion.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of <see cref="EventHandler{TEventArgs}"/>'s event argument.</typeparam>
        /// <param name="maybeEventHandler">The <see cref="EventHandler{TEventArgs}"/> that is to to be dispatched to, or nothing.</param>
        /// <param name="eventArg">The event argument passed to <paramref name="maybeEventHandler"/>.</param>
        public void DispatchAndForget<TEventArgs>(Maybe<EventHandler<TEventArgs>> maybeEventHandler, TEventArgs eventArg)
        {
            // If the Maybe holds no handler, nothing is scheduled. The started task is never
            // observed, so exceptions from the handler do not reach the caller.
            maybeEventHandler.Execute(eventHandler => { StartTaskOnScheduler<TEventArgs>(eventHandler.Invoke, eventArg); });
        }

        /// <summary>
        /// Dispatches an asynchronous call for <see cref="EventHandler{TEventArgs}"/> and waits for its completion.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of <see cref="EventHandler{TEventArgs}"/>'s event argument.</typeparam>
        /// <param name="maybeEventHandler">The <see cref="EventHandler{TEventArgs}"/> that is to to be dispatched to, or nothing.</param>
        /// <param name="eventArg">The event argument passed to <paramref name="maybeEventHandler"/>.</param>
        public async Task DispatchAsync<TEventArgs>(Maybe<EventHandler<TEventArgs>> maybeEventHandler, TEventArgs eventArg)
        {
            // Awaiting the scheduled task means an exception thrown by the handler surfaces to the
            // caller here.
            await maybeEventHandler.Execute(eventHandler => StartTaskOnScheduler<TEventArgs>(eventHandler.Invoke, eventArg));
        }

        /// <summary>
        /// Dispatches an asynchronous call for <see cref="EventHandler"/> without waiting for its completion.
        /// </summary>
        /// <param name="maybeEventHandler">The <see cref="EventHandler"/> that is to to be dispatched to, or nothing.</param>
        /// <param name="eventArg">The event argument passed to <paramref name="maybeEventHandler"/>.</param>
        public void DispatchAndForget(Maybe<EventHandler> maybeEventHandler, EventArgs eventArg)
        {
            // Same as the generic overload: no handler means no task, and handler exceptions are
            // not observed.
            maybeEventHandler.Execute(eventHandler => { StartTaskOnScheduler<EventArgs>(eventHandler.Invoke, eventArg); });
        }

        /// <summary>
        /// Dispatches an asynchronous call for <see cref="EventHandler"/> and waits for its completion.
        /// </summary>
        /// <param name="maybeEventHandler">The <see cref="EventHandler"/> that is to to be dispatched to, or nothing.</param>
        /// <param name="eventArg">The event argument passed to <paramref name="maybeEventHandler"/>.</param>
        public async Task DispatchAsync(Maybe<EventHandler> maybeEventHandler, EventArgs eventArg)
        {
            // Awaiting the scheduled task means an exception thrown by the handler surfaces to the
            // caller here.
            await maybeEventHandler.Execute(eventHandler => StartTaskOnScheduler<EventArgs>(eventHandler.Invoke, eventArg));
        }

        /// <summary>
        /// Starts a task to invoke <paramref name="eventHandler"/>.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of the event argument.</typeparam>
        /// <param name="eventHandler">The handler that is to be invoked.</param>
        /// <param name="eventArg">The event argument passed to <paramref name="eventHandler"/>.</param>
        private Task StartTaskOnScheduler<TEventArgs>(Action<object, TEventArgs> eventHandler, TEventArgs eventArg)
        {
            // The explicit scheduler keeps the task off TaskScheduler.Current. The default token
            // means the task cannot be cancelled before it starts. Handlers receive this
            // dispatcher as sender, not the object that raised the event.
            return Task.Factory.StartNew(() =>
                {
                    eventHandler?.Invoke(this, eventArg);
                }, 
                default, 
                TaskCreationOptions.None, 
                TaskScheduler);
        }
    }
}
