using InstallerLib.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TelsaTra.InstallerLib
{
	/// <summary>
	/// Runs queued installer actions one at a time on a background thread and raises every event
	/// through UITaskScheduler, so handlers run on that scheduler.
	/// </summary>
	public class ActionContext
	{
		private int CompletedActions = 0;
		private string CurrentSection = "";
		private int InitialQueueCount;
		private List<InstallerAction> Queue = new List<InstallerAction>();

		public ActionContext()
		{
			// TaskScheduler.Current is the scheduler of the running task, or the default pool
			// scheduler outside a task. Assign UITaskScheduler before StartQueue to change where
			// events are raised.
			this.UITaskScheduler = TaskScheduler.Current;
		}

		public event EventHandler<StringArg> ActionStarted;
		public event EventHandler<StringArg> ErrorPosted;
		public event EventHandler<DoubleArg> ProgressChanged;
		public event EventHandler<BoolArg> QueueFinished;
		public event EventHandler<StringArg> SectionStarted;
		public event EventHandler<StringArg> WarningPosted;

		public TaskScheduler UITaskScheduler { get; set; }

		public void AddActionToQueue(InstallerAction action)
		{
			action.Context = this;
			lock (Queue)
				Queue.Add(action);
		}
		public double PercentageComplete()
		{
			// Skipped actions count as completed, so 3 of 4 done gives 75. Before StartQueue sets
			// the total, 0/0 yields NaN.
			return ((double)CompletedActions / (double)InitialQueueCount) * 100;
		}

		/// <summary>
		/// Posts a non-fatal error to stack
		/// </summary>
		/// <param name="message"></param>
		public void PostError(string message)
		{
			//Because this might be called on a different thread or even in preperation for a critical error we need to post it on our UI thread. Not sure if this would actually cause us problems if this was called after a critical error
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<StringArg> handler = this.ErrorPosted;
				if (handler != null)
					handler(this, new StringArg(message));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}

		/// <summary>
		/// Posts a warning to stack
		/// </summary>
		/// <param name="message"></param>
		public void PostWarning(string message)
		{
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<StringArg> handler = this.WarningPosted;
				if (handler != null)
					handler(this, new StringArg(message));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}

		public void StartQueue()
		{
			//Make sure we fire off a background thread so we can go ahead and leave the gui alone
			Task.Factory.StartNew(() =>
			{
				// The total is fixed here, so actions added later still run but push the
				// percentage past 100.
				lock (Queue)
					InitialQueueCount = Queue.Count;

				try
				{
					RunQueue_Inner();
				}
				catch (Exception ex)
				{
					PostError(ex.Message);
					TriggerQueueFinishedEvent(false);
				}
			}, System.Threading.CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		private void RunQueue_Inner()
		{
			//If the queue is empty then tell the caller the process was successful
			bool empty;
			lock (Queue)
				empty = Queue.Count == 0;
			if (empty)
				TriggerQueueFinishedEvent(true);
			else
			{
				// Takes the front item, so actions run in the order they were added.
				InstallerAction action;
				lock (Queue)
				{
					action = (from a in Queue select a).First();
					Queue.Remove(action);
				}
				bool result = true;
				// A skipped action counts as a success and still advances progress.
				if (action.ShouldRun())
				{
					// Only a change of text raises a new section, so consecutive actions sharing
					// section text share one heading.
					if (action.SectionText != CurrentSection)
					{
						//new section
						CurrentSection = action.SectionText;
						TriggerSectionStartedEvent(CurrentSection);
					}
					TriggerActionStartedEvent(action.ActionText);

					result = action.Run().Success;
				}

				CompletedActions++;
				TriggerProgressChangedEvent(PercentageComplete());

				//Keep running unless an action fails
				if (result)
					RunQueue_Inner();
				else
					TriggerQueueFinishedEvent(false);
			}
		}

		private void TriggerActionStartedEvent(string actionText)
		{
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<StringArg> handler = this.ActionStarted;
				if (handler != null)
					handler(this, new StringArg(actionText));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}

		private void TriggerProgressChangedEvent(double percentage)
		{
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<DoubleArg> handler = this.ProgressChanged;
				if (handler != null)
					handler(this, new DoubleArg(percentage));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}

		private void TriggerQueueFinishedEvent(bool result)
		{
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<BoolArg> handler = this.QueueFinished;
				if (handler != null)
					handler(this, new BoolArg(result));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}

		private void TriggerSectionStartedEvent(string sectionText)
		{
			Task.Factory.StartNew(
				() =>
			{
				EventHandler<StringArg> handler = this.SectionStarted;
				if (handler != null)
					handler(this, new StringArg(sectionText));
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, this.UITaskScheduler);
		}
	}
}
