/*
 * Value type with four nullable public fields, so the column count, row count, duration and end
 * date can each be unset.
 */
using System;

namespace Dorlavex.Master.Contexts.Item;

public struct LatestFinishedItemLogCounters
{
	public int? ColumnCount;
	public int? RowCount;
	public double? DurationMs;
	public DateTime? EndDate;
}
