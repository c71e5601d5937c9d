/*
 * Sends log entries to one destination, either straight away or buffered until Flush when
 * AutoFlush is off. Entries whose type is listed in LogTypesToMirror are also forwarded to the
 * registered mirror loggers. Dispose flushes the buffer.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using Shared.Logging.Destination;
using Shared.Logging.Entry;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

public class Logger : IBuildLogger, IDisposable
{
	public Logger(ILogDestination<LogEntry> logDestination, string[] logTypesToMirror = null)
	{
		LogDestination = logDestination;
		LogTypesToMirror = logTypesToMirror ?? new string[0];
		EntrysFIFO = new LinkedList<LogEntry>();
		MirrorLogs = new List<Logger>();
	}

	private bool _autoFlush = true;

	public bool AutoFlush
	{
		get { return _autoFlush; }
		set
		{
			// Switching from off to on first flushes the entries buffered while it was off.
			if (value && !_autoFlush)
			{
				Flush();
			}
			_autoFlush = value;
		}
	}

	private LinkedList<LogEntry> EntrysFIFO { get; }

	private ILogDestination<LogEntry> LogDestination { get; }

	private string[] LogTypesToMirror { get; }

	private List<Logger> MirrorLogs { get; }

	public void Dispose()
	{
		Flush();
	}

	public void Flush()
	{
		LogDestination.SaveAll(EntrysFIFO);
		EntrysFIFO.Clear();
	}

	/// <summary>
	/// With doMirror false the entry is only stored locally. Mirrors are called this way, so an
	/// entry is never passed on a second time, even when loggers mirror each other.
	/// </summary>
	public void Log(LogEntry logEntry, bool doMirror = true)
	{
		if (!_autoFlush)
		{
			EntrysFIFO.AddLast(logEntry);
		}
		else
		{
			LogDestination.Save(logEntry);
		}
		if (!doMirror)
		{
			return;
		}

		if (MirrorLogs.Count > 0 && LogTypesToMirror.Contains(logEntry.LogType))
		{
			foreach (var item in MirrorLogs)
			{
				item.Log(logEntry, false);
			}
		}
	}

	public void RegisterMirror(Logger mirror)
	{
		// A logger is not added as its own mirror, which would otherwise store each mirrored entry
		// twice.
		if (mirror == this)
		{
			return;
		}

		MirrorLogs.Add(mirror);
	}
}
