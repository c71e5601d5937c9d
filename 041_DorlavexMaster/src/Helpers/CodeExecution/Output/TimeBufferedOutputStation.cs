/*
 * Throttles live output for a run. Broadcast adds text to a buffer and pushes it to the run info
 * station only when a second or more has passed since its last push. Flush sends whatever is
 * buffered at once, even when that is empty.
 */
using Shared.Time;
using System;
using System.Text;
using Dorlavex.Master.Abstractions.Connector;

namespace Dorlavex.Master.Helpers.CodeExecution.Output
{
	internal class TimeBufferedOutputStation
	{
		private readonly StringBuilder _buffer = new StringBuilder();
		private DateTimeOffset _lastBroadcastTime = DateTimeOffset.MinValue;

		public TimeBufferedOutputStation(int runID, IConnectorRunInfoStation connectorRunInfoStation, IClock clock)
		{
			RunID = runID;
			ConnectorRunInfoStation = connectorRunInfoStation;
			Clock = clock;
		}

		public int RunID { get; }
		private IConnectorRunInfoStation ConnectorRunInfoStation { get; }
		private IClock Clock { get; }
		private TimeSpan MinBroadcastInterval { get; } = TimeSpan.FromSeconds(1);

		public void Broadcast(string output)
		{
			_buffer.Append(output);

			var now = Clock.UtcNow;
			// The first Broadcast always flushes, because the last broadcast time starts at
			// MinValue.
			if (now - _lastBroadcastTime >= MinBroadcastInterval)
			{
				Flush();
				_lastBroadcastTime = now;
			}
		}

		public void Flush()
		{
			ConnectorRunInfoStation.BroadcastNewOutput(RunID, _buffer.ToString());
			_buffer.Clear();
		}
	}
}
