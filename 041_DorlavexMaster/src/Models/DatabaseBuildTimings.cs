/*
 * Records how long each phase of a database build takes, taking every timestamp from the injected
 * clock's UtcNow. Each phase has a Start method that stores fresh bounds and an End method that
 * fills in the end time only when a start exists. Readers get Maybe values, so a phase that never
 * started reads as None. Materialisation is kept apart as a running total that callers feed with
 * durations rather than start and end calls.
 */
using System;
using CSharpFunctionalExtensions;
using Shared.Time;

namespace Dorlavex.Master.Models
{
	public class DatabaseBuildTimings
	{
		private readonly IClock _clock;
		/// <summary>
		/// Each phase field stays None until its Start method runs, and calling Start again
		/// replaces any earlier bounds.
		/// </summary>
		private Maybe<TimeSpanBounds> _totalBuildTime = Maybe<TimeSpanBounds>.None;
		private Maybe<TimeSpanBounds> _dimensionLoadTime = Maybe<TimeSpanBounds>.None;
		private Maybe<TimeSpanBounds> _streamLoadTime = Maybe<TimeSpanBounds>.None;
		private Maybe<TimeSpanBounds> _summarisationTime = Maybe<TimeSpanBounds>.None;
		//we will use Maybe<Timespan> rather than a TimeSpanBounds because materialisation can add time multiple times -  it is effective a cummulative Timespan
		private Maybe<TimeSpan> _materialisationTime = Maybe<TimeSpan>.None;

		public DatabaseBuildTimings(IClock clock)
		{
			_clock = clock;
		}

		public void StartBuild()
		{
			_totalBuildTime = new TimeSpanBounds(_clock.UtcNow);
		}

		public void EndBuild()
		{
			// Map leaves None untouched, so ending a build that never started records nothing; the
			// other End methods behave the same way.
			_totalBuildTime = _totalBuildTime.Map(time => time.EndAt(_clock.UtcNow));
		}

		public void StartAndEndBuild()
		{
			// Reading the clock once makes start and end identical, which gives a zero-length
			// build.
			var finalEndTimestamp = _clock.UtcNow;
			_totalBuildTime = new TimeSpanBounds(finalEndTimestamp, finalEndTimestamp);
		}

		public Maybe<TimeSpan> TotalBuildTime => _totalBuildTime.Bind(time => time.Span);

		public Maybe<DateTimeOffset> StartTime => _totalBuildTime.Map(time => time.Start);

		public Maybe<DateTimeOffset> EndTime => _totalBuildTime.Bind(time => time.End);

		public void StartDimensionLoad()
		{
			_dimensionLoadTime = new TimeSpanBounds(_clock.UtcNow);
		}

		public void EndDimensionLoad()
		{
			_dimensionLoadTime = _dimensionLoadTime.Map(time => time.EndAt(_clock.UtcNow));
		}

		public Maybe<TimeSpan> DimensionLoadTime => _dimensionLoadTime.Bind(time => time.Span);

		public void StartStreamLoad()
		{
			_streamLoadTime = new TimeSpanBounds(_clock.UtcNow);
		}

		public void EndStreamLoad()
		{
			_streamLoadTime = _streamLoadTime.Map(time => time.EndAt(_clock.UtcNow));
		}

		public Maybe<TimeSpan> StreamLoadTime => _streamLoadTime.Bind(time => time.Span);

		public void StartSummarisation()
		{
			_summarisationTime = new TimeSpanBounds(_clock.UtcNow);
		}

		public void EndSummarisation()
		{
			_summarisationTime = _summarisationTime.Map(time => time.EndAt(_clock.UtcNow));
		}

		//Materialisation happens alongisde the summarisation of data for indexed views (because we attempt to do both on each indexed view, one after another)
		//As such , we should allow MaterialisationTime to remain its own entity.
		public void AddMaterialisationDuration(TimeSpan timeSpan)
		{
			// The first call seeds the total and later calls add to it, so 2s followed by 3s gives
			// 5s.
			_materialisationTime = _materialisationTime.HasValue ? _materialisationTime.GetValueOrThrow().Add(timeSpan) : timeSpan;
		}

		public Maybe<TimeSpan> SummarisationTime => _summarisationTime.Bind(time => time.Span);
		/// <summary>
		/// Measures from the start of dimension loading to the end of stream loading, so anything
		/// that runs between the two is counted as well. For example, a start at 10:00:00 and an
		/// end at 10:05:00 gives 5 minutes. The result is None if either phase never started.
		/// </summary>
		public Maybe<TimeSpan> TotalDataLoadTime => _dimensionLoadTime.HasNoValue || _streamLoadTime.HasNoValue
			? Maybe<TimeSpan>.None
			: _streamLoadTime.GetValueOrThrow().End.Minus(_dimensionLoadTime.GetValueOrThrow().Start);

		public Maybe<DateTimeOffset> DataLoadEndTime => _streamLoadTime.Bind(t => t.End);

		public Maybe<TimeSpan> MaterialisationDuration => _materialisationTime;
	}
}
