/*
 * Gives a date range from a build start time, plus three rolling history kinds.
 */
using System;
using Shared.Time;

namespace Dorlavex.Master.Models.Project
{
	public interface IRollingHistoryConfiguration
	{
		DateRange GetDateRange(DateTimeOffset buildStartTime);
	}

	public enum RollingHistoryTypes
	{
		None,
		Month,
		Year
	}
}
