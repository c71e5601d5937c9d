/*
 * Represents one period of a period type as a named span from Start to End, both inclusive. A
 * Moment is built from a date, from an offset relative to a date, or from a period index counted
 * from Epoch. Day, Month and Year periods are computed with date arithmetic, while any other
 * period type is resolved by looking up PeriodType's Moments list. Each constructor that receives
 * a period type ends by deriving NameWithTranslationPlaceholder from Start or Name. Equality and
 * hashing use Name only.
 */
using System;
using CSharpFunctionalExtensions;
using System.Globalization;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Moment : IEquatable<Moment>
	{
		/// <summary>
		/// Zero point for FromPeriodIndex: index 0 is Epoch itself, and negative indexes fall
		/// before it.
		/// </summary>
		public static readonly DateTime Epoch = new DateTime(2001, 1, 1);

		public Moment()
		{

		}

		/// <summary>
		/// Only Name is set here; Start keeps its default DateTime.MinValue, so for Day, Month and
		/// Year the placeholder is built from that default rather than from the name.
		/// </summary>
		public Moment(PeriodType periodType, string name)
		{
			Name = name;
			InitNameWithTranslationPlaceholder(periodType);
		}

		public Moment(PeriodType periodType, Constants.OffsetType offsetType, int offset, int offsetPeriodTypeID, DateTime offsetFromDate)
		{
			IsOffset = true;
			Offset = offset;
			OffsetType = offsetType.ToString();
			OffsetPeriodTypeID = offsetPeriodTypeID;

			if (periodType == null) throw new ArgumentNullException(nameof(periodType));

			// For Day, Month and Year the shifted date is used as Start exactly as CalculateDate
			// returns it, and End is derived from that Start.
			var offsetDate = CalculateDate(periodType, offsetType, offset, offsetFromDate);

			switch (periodType.Name)
			{
				case PeriodType.Types.DAY:
					Name = offsetDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
					Start = offsetDate;
					// End is one second before the next period's start, so a day beginning at
					// midnight ends at 23:59:59 on the same day.
					End = offsetDate.AddDays(1).AddSeconds(-1);
					break;
				case PeriodType.Types.MONTH:
					Name = offsetDate.ToString("MMM yyyy",CultureInfo.InvariantCulture);
					Start = offsetDate;
					End = offsetDate.AddMonths(1).AddSeconds(-1);
					break;
				case PeriodType.Types.YEAR:
					Name = offsetDate.ToString("yyyy",CultureInfo.InvariantCulture);
					Start = offsetDate;
					End = offsetDate.AddYears(1).AddSeconds(-1);
					break;
				default:
					// Custom types ignore offsetDate. They step offset entries through Moments
					// from the moment containing offsetFromDate, fall back to the last moment when
					// that step leaves the list, and throw when the list is empty.
					var offsetMoment = periodType.GetOffsetMoment(offset, offsetFromDate);

					var moment = offsetMoment.HasValue ? offsetMoment : periodType.GetLastMoment();
					var momentIsNone = moment.HasNoValue;
					if (momentIsNone)
						throw new Exception("Custom period type has no moments.");

					var val = moment.GetValueOrThrow();
					Year = val.Year;
					Name = val.Name;
					ID = val.ID;
					Start = val.Start;
					End = val.End;
					break;
			}

			InitNameWithTranslationPlaceholder(periodType);
		}

		public Moment(PeriodType periodType, DateTime date)
		{
			IsOffset = false;

			// A null period type does not throw; it leaves every value except IsOffset at its
			// default, including the placeholder.
			if (periodType != null)
			{
				switch (periodType.Name)
				{
					case PeriodType.Types.DAY:
						Start = date.Date;
						Name = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
						End = date.Date.AddDays(1).AddSeconds(-1);
						break;
					case PeriodType.Types.MONTH:
						// Start snaps to the first of the month. Name uses the invariant culture's
						// three-letter English month followed by the year.
						Start = new DateTime(date.Year, date.Month, 1);
						Name = date.ToString("MMM yyyy", CultureInfo.InvariantCulture);
						End = Start.AddMonths(1).AddSeconds(-1);
						break;
					case PeriodType.Types.YEAR:
						Start = new DateTime(date.Year, 1, 1);
						Name = date.ToString("yyyy", CultureInfo.InvariantCulture);
						End = Start.AddYears(1).AddSeconds(-1);
						break;
					default:
						// Custom types take the moment containing date, or the first moment when
						// none contains it; an empty Moments list throws from the indexer.
						var moment = periodType.GetMomentOrFirst(date);
						Year = moment.Year;
						Name = moment.Name;
						ID = moment.ID;
						Start = moment.Start;
						End = moment.End;
						break;
				}

				InitNameWithTranslationPlaceholder(periodType);
			}
		}

		public DateTime End { get; set; }

		public int ID { get; set; }

		public bool IsOffset { get; set; }

		public string Name { get; set; }

		public string NameWithTranslationPlaceholder { get; set; }

		public int Offset { get; set; }

		public int OffsetPeriodTypeID { get; set; }

		public string OffsetType { get; set; }

		// ReSharper disable once InconsistentNaming
		public DateTime Start { get; set; }

		public int Year { get; set; }

		/// <summary>
		/// Adds periodIndex days, months or years to Epoch and keeps the index as ID. For example,
		/// a Month index of 3 gives the month starting three months after Epoch, with ID 3.
		/// </summary>
		public static Moment FromPeriodIndex(PeriodType periodType, int periodIndex)
		{
			switch (periodType.Name)
			{
				case PeriodType.Types.DAY:
					return new Moment(periodType, Epoch.AddDays(periodIndex))
					{
						ID = periodIndex
					};
				case PeriodType.Types.MONTH:
					return new Moment(periodType, Epoch.AddMonths(periodIndex))
					{
						ID = periodIndex
					};
				case PeriodType.Types.YEAR:
					return new Moment(periodType, Epoch.AddYears(periodIndex))
					{
						ID = periodIndex
					};
				default:
					// Custom types come from a list rather than from arithmetic on Epoch, so an
					// index cannot be converted.
					throw new Exception("Cannot create a moment based on period index for a custom period type.");
			}
		}

		public bool Includes(DateTime datetime)
		{
			// Both bounds are inclusive. Because End is one second before the next Start, a time
			// inside that last second, such as 23:59:59.5, falls in neither period.
			return (datetime >= Start) && (datetime <= End);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals(obj as Moment);
		}
		
		public bool Equals(Moment other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// We only compare things that are used to build the moment string
			return string.Equals(Name, other.Name);
		}

		public override int GetHashCode()
		{
			// Matches Equals by hashing Name; a moment with a null Name throws when hashed, for
			// example as a dictionary key.
			return Name.GetHashCode();
		}

		/// <summary>
		/// Shifts offsetFromDate according to offsetType. For Standard, offset counts periods; for
		/// FirstDay, LastDay, MatchToday and MatchYesterday it counts months; for MostRecent and
		/// SecondMostRecent it is a month number from 1 to 12.
		/// </summary>
		public static DateTime CalculateDate(PeriodType periodType, Constants.OffsetType offsetType, int offset, DateTime offsetFromDate)
		{
			// Used only by the month-based cases below; Standard and the MostRecent cases ignore
			// it.
			var date = offsetFromDate.AddMonths(offset);

			if (offsetType == Constants.OffsetType.Standard)
			{
				return CalculateDateWithStandardOffset(periodType, offset, offsetFromDate);
			}

			if (offsetType == Constants.OffsetType.FirstDay)
			{
				return new DateTime(date.Year, date.Month, 1);
			}

			if (offsetType == Constants.OffsetType.LastDay)
			{
				return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
			}

			if (offsetType == Constants.OffsetType.MatchToday)
			{
				// Keeps the day of month, clamped to the target month's length, so day 31 moved
				// one month forward onto a 30-day month becomes day 30.
				var day = Math.Min(offsetFromDate.Day, DateTime.DaysInMonth(date.Year, date.Month));
				return new DateTime(date.Year, date.Month, day);
			}

			if (offsetType == Constants.OffsetType.MatchYesterday)
			{
				if (offsetFromDate.Day == 1)
				{
					// Yesterday of the 1st is the last day of the previous month, so one day is
					// taken off the shifted first of the month.
					return date.AddDays(-1);
				}

				var day = offsetFromDate.Day - 1;
				day = Math.Min(day, DateTime.DaysInMonth(date.Year, date.Month));

				return new DateTime(date.Year, date.Month, day);
			}

			if (offsetType == Constants.OffsetType.MostRecent)
			{
				// Takes the 1st of the given month in offsetFromDate's year and steps back a year
				// if that is still in the future. For example, offset 11 with a date in March
				// gives November of the previous year. A month outside 1 to 12 throws from the
				// DateTime constructor.
				var mostRecentYearAndMonth = new DateTime(offsetFromDate.Year, offset /* Will be month in this case */, 1);
				if (mostRecentYearAndMonth > offsetFromDate)
				{
					return mostRecentYearAndMonth.AddYears(-1);
				}

				return mostRecentYearAndMonth;
			}

			if (offsetType == Constants.OffsetType.SecondMostRecent)
			{
				return CalculateDate(periodType, Constants.OffsetType.MostRecent, offset, offsetFromDate).AddYears(-1);
			}

			throw new ArgumentException("Unknown type.", nameof(offsetType));
		}

		/// <summary>
		/// Standard offsets count whole periods. Days keep only the date part, months and years
		/// snap to the period's first day, and custom types move offset entries through Moments,
		/// falling back to the last moment.
		/// </summary>
		private static DateTime CalculateDateWithStandardOffset(PeriodType periodType, int offset, DateTime offsetFromDate)
		{
			switch (periodType.Name)
			{
				case PeriodType.Types.DAY:
					return offsetFromDate.AddDays(offset).Date;
				case PeriodType.Types.MONTH:
					offsetFromDate = offsetFromDate.AddMonths(offset);
					return new DateTime(offsetFromDate.Year, offsetFromDate.Month, 1);
				case PeriodType.Types.YEAR:
					offsetFromDate = offsetFromDate.AddYears(offset);
					return new DateTime(offsetFromDate.Year, 1, 1);
				default:
					var offsetMoment = periodType.GetOffsetMoment(offset, offsetFromDate);

					var foundMoment = offsetMoment.HasValue ? offsetMoment : periodType.GetLastMoment();
					var momentIsNone = foundMoment.HasNoValue;
					if (momentIsNone)
						throw new Exception("Custom period type has no moments.");

					return foundMoment.GetValueOrThrow().Start;
			}
		}

		/// <summary>
		/// Day and Month placeholders wrap a compact Start stamp in tilde markers, such as
		/// "~~month:" then year and month digits and "~~". Years use the plain four-digit year, and
		/// custom types use their Name.
		/// </summary>
		private void InitNameWithTranslationPlaceholder(PeriodType periodType)
		{
			switch (periodType.Name)
			{
				case PeriodType.Types.DAY:
					NameWithTranslationPlaceholder = "~~day:" + Start.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "~~";
					break;
				case PeriodType.Types.MONTH:
					NameWithTranslationPlaceholder = "~~month:" + Start.ToString("yyyyMM", CultureInfo.InvariantCulture) + "~~";
					break;
				case PeriodType.Types.YEAR:
					NameWithTranslationPlaceholder = Start.ToString("yyyy", CultureInfo.InvariantCulture);
					break;
				default:
					NameWithTranslationPlaceholder = Name;
					break;
			}
		}

		/// <summary>
		/// Finds a match between passed in moment id and this moment instance.
		/// If the two are a match - returns true, otherwise - false.
		/// </summary>
		public bool MatchesId(int idToMatch)
		{
			return ID == idToMatch;
		}

		/// <summary>
		/// Finds a match between passed in date and the start or end date of this moment instance.
		/// If the two are a match - returns true, otherwise - false.
		/// </summary>
		public bool MatchesDate(DateTime dateToMatch)
		{
			// Compares calendar dates only, ignoring time, against either boundary.
			return MatchesStartDate(dateToMatch) || MatchesEndDate(dateToMatch);
		}

		/// <summary>
		/// Finds a match between passed in moment name and this moment instance.
		/// If the two are a match - returns true, otherwise - false.
		/// </summary>
		public bool MatchesName(string nameToSearchFor)
		{
			// A null or empty Name never matches, even when the search string is also empty.
			return !string.IsNullOrEmpty(Name) && Name == nameToSearchFor;
		}

		/// <summary>
		/// Finds a match between passed in moment date and this moment instance.
		/// If the two are a match - returns true, otherwise - false.
		/// </summary>
		private bool MatchesStartDate(DateTime dateToMatch)
		{
			return Start.Date == dateToMatch.Date;
		}

		/// <summary>
		/// Finds a match between passed in moment date and this moment instance.
		/// If the two are a match - returns true, otherwise - false.
		/// </summary>
		private bool MatchesEndDate(DateTime dateToMatch)
		{
			return End.Date == dateToMatch.Date;
		}
	}
}
