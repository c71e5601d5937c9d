using System;
using System.Threading;
using System.Threading.Tasks;
using Dorlavex.Master.Abstractions.Connection;
using Shared.DateTimeProvider;

namespace Dorlavex.Sync.Processing
{
	/// <summary>
	/// Runs a background loop that stamps a heartbeat every Interval until stopped; meant to be
	/// wrapped in a using block so Dispose stops it.
	/// </summary>
	public abstract class AbstractProcessingTaskHeartbeat:IDisposable
	{
		protected IIsolatedReadCommittedSyncSqlConnectionFactory SyncConnectionFactory { get; }

		private IDateTimeProvider DateTimeProvider { get; }
		private TimeSpan Interval { get; }

		//Task Heartbeat Itself
		private CancellationTokenSource _cancellationTokenSource;
		private Task _heartbeatTask;


		public AbstractProcessingTaskHeartbeat(IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory, IDateTimeProvider dateTimeProvider, TimeSpan interval)
		{
			SyncConnectionFactory = syncConnectionFactory;
			DateTimeProvider = dateTimeProvider;
			Interval = interval;
		}

		public void Start()
		{
			//There should never be a time at which we will start a new heartbeat thread when there is already one running.
			if (_heartbeatTask != null)
			{
				throw new InvalidOperationException("Heartbeat task is already running");
			}

			_cancellationTokenSource = new CancellationTokenSource();

			_heartbeatTask = Task.Run(async () =>
			{
				var cancellationToken = _cancellationTokenSource.Token;

				try
				{
					// The first update happens only after one full Interval, never at Start.
					while (!_cancellationTokenSource.IsCancellationRequested)
					{
						await Task.Delay(Interval, cancellationToken);
						cancellationToken.ThrowIfCancellationRequested();

						var heartbeatTimestamp = DateTimeProvider.GetDateTimeUtcNow();
						var rowsUpdated = UpdateHeartbeat(heartbeatTimestamp);

						// Any count other than one ends the loop; the exception is stored in the
						// task and rethrown by Stop.
						if (rowsUpdated != 1)
						{
							throw new InvalidOperationException($"Expected heartbeat task to update 1 row, but updated {rowsUpdated} rows.");
						}
					}
				}
				catch (OperationCanceledException) { /*we don't care about these*/}
			});
		}

		/// <summary>
		/// Blocks until the loop ends and rethrows any non-cancellation failure from it;
		/// isDisposing skips the not-running check so Dispose after Stop does not throw.
		/// </summary>
		public void Stop(bool isDisposing = false)
		{
			if (!isDisposing && _heartbeatTask == null)
			{
				throw new InvalidOperationException("Heartbeat task is not running");
			}

			_cancellationTokenSource?.Cancel();
			// Wait before disposing the token source, since the loop still reads it.
			_heartbeatTask?.GetAwaiter().GetResult();
			_cancellationTokenSource?.Dispose();

			// Clearing the task lets Start be called again after Stop.
			_heartbeatTask = null;
			_cancellationTokenSource = null;
		}

		protected abstract int UpdateHeartbeat(DateTime timestamp);

		public void Dispose()
		{
			//This class is to be used within a using block, so we'll stop it when the using block releases it as a matter of course
			Stop(isDisposing: true);
		}
	}
}
