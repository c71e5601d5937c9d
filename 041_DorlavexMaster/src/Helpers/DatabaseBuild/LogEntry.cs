/*
 * Holds one build log entry: its type, title, time, optional exception and optional duration. The
 * detail text is formatted with the duration at the moment it is read.
 */
using System;
using Shared.Logging.Entry;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

public class LogEntry : ITextualLogEntry
{
	/// <summary>
	/// The raw detail without duration and any other formatting.
	/// </summary>
	private readonly string _rawDetail;

	public LogEntry(
			string logType,
			string title,
			string rawDetail = null,
			DateTime? timeOfEntry = null,
			Exception exception = null,
			TimeSpan? duration = null)
	{
		LogType = logType;
		Title = title;
		_rawDetail = rawDetail;
		// When no time is given, the time of construction in UTC is used.
		LogDateTime = timeOfEntry ?? DateTime.UtcNow;
		Exception = exception;
		Duration = duration;
	}

	public string Detail
	{
		get
		{
			var result = _rawDetail;

			if (Duration.HasValue && _rawDetail != null)
			{
				// The raw detail is used as a format string, with {0} replaced by the duration in
				// ToHHMMSS form. Because Duration is settable, Detail can change after
				// construction.
				result = string.Format(_rawDetail, Duration.Value.ToHHMMSS());
			}

			return result;
		}
	}

	public TimeSpan? Duration { get; set; }

	public Exception Exception { get; }

	public DateTime LogDateTime { get; }

	public string LogType { get; }

	public string Title { get; }
}
