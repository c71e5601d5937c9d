/*
 * Describes a kind of period: one of the built-in Day, Month and Year names, or a custom type
 * resolved against its ordered Moments list. Lookups return Maybe so that a missing moment is an
 * explicit None. Moment's constructors rely on GetMomentOrFirst, GetOffsetMoment and GetLastMoment
 * for types that are not built in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class PeriodType
	{
		/// <summary>
		/// Moment compares Name against these with case-sensitive switches, so any other spelling
		/// is handled as a custom type.
		/// </summary>
		public static class Types
		{
			public const string CUSTOM = "Custom";
			public const string DAY = "Day";
			public const string MONTH = "Month";
			public const string YEAR = "Year";
		}

		public PeriodType()
		{
			Moments = new List<Moment>();
		}

		public PeriodType(int id, string name, int depth, int moving, int periodQty)
		{
			ID = id;
			Depth = depth;
			Name = name;
			PeriodQty = periodQty;
			Moments = new List<Moment>();
			Moving = moving;
		}

		public int Depth { get; set; }

		public int ID { get; set; }

		public List<Moment> Moments { get; set; }

		public int Moving { get; set; }

		public string Name { get; set; }

		public int PeriodQty { get; set; }

		public Maybe<Moment> GetLastMoment()
		{
			return Moments.Count == 0 ? Maybe<Moment>.None : Moments.Last();
		}

		/// <summary>
		/// Doesn't support offset moments because the offsetFromDate isn't available.
		/// </summary>
		public Maybe<Moment> GetMoment(DateTime date)
		{
			// SingleOrDefault throws if more than one moment includes the date, so overlapping
			// moments cannot be looked up this way.
			var foundMoment = Moments.SingleOrDefault(m => m.Includes(date));
			return foundMoment == null ? Maybe<Moment>.None : foundMoment;
		}

		/// <summary>
		/// Doesn't support offset moments because the offsetFromDate isn't available.
		/// </summary>
		public Maybe<Moment> GetMoment(string name)
		{
			// Names match ignoring case; two matching moments throw, and a moment with a null Name
			// throws here.
			var foundMoment = Moments.SingleOrDefault(m => m.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
			return foundMoment == null ? Maybe<Moment>.None : foundMoment;
		}

		public Moment GetMomentOrFirst(DateTime date)
		{
			foreach (var moment in Moments)
			{
				if (moment.Includes(date))
					return moment;
			}

			// Falls back to the first moment when none includes date; an empty list throws
			// ArgumentOutOfRangeException.
			return Moments[0];
		}

		public Maybe<Moment> GetOffsetMoment(int offset, DateTime offsetFromDate)
		{
			foreach (var moment in Moments)
			{
				if (moment.Includes(offsetFromDate))
				{
					// Offset counts list positions from the containing moment, so position 4 with
					// offset -2 gives position 2. A result outside the list yields None.
					var index = Moments.IndexOf(moment) + offset;

					if (index < 0 || index >= Moments.Count)
						return Maybe<Moment>.None;

					return Moments[index];
				}
			}

			return Maybe<Moment>.None;
		}
	}
}
