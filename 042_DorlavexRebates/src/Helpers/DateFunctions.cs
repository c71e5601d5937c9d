/*
 * Builds the date windows for cumulative rebate calculations and lines up a rule's windows with
 * its parent's. GetPeriods first clamps the requested range to the rule's validity. It then uses
 * GetPartialPreviousPeriodStartDate and GetStartOfPeriod to find the cumulative period already
 * running at the calculation start, emits that leftover stretch as a partial previous period, and
 * steps forward with AddCumulativePeriod until the clamped end. AdjustParentChildPeriods takes
 * child and parent periods keyed to their transactions, drops those with no overlap on the other
 * side, and pads one side with a one-day placeholder when the counts still differ. All methods are
 * static and keep no shared state.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Dorlavex.Rebates.Helpers
{
   public static class DateFunctions
   {
      /// <summary>
      /// Returns the start of the cumulative period that contains the clamped calculation start.
      /// Year and ActualYear anchor on ruleValidFrom's month and day in 12-month steps. Quarter
      /// anchors on cumulativePeriodStart, which must have a value here. CalculationPeriod returns
      /// the clamped start itself, and any other value throws.
      /// </summary>
      public static DateTime GetPartialPreviousPeriodStartDate(CumulativePeriodType cumulativePeriod, DateTime? cumulativePeriodStart, DateTime ruleValidFrom, DateTime calculationStart)
      {
         // Clamping first means a rule valid from 2021-03-01 with a calculation start of
         // 2021-01-01 is anchored from 2021-03-01.
         calculationStart = DateFunctions.GetTotalCalculationPeriodStartDate(ruleValidFrom, calculationStart, null);
         switch (cumulativePeriod)
         {
            case CumulativePeriodType.Year:
            case CumulativePeriodType.ActualYear:
               // Example: ruleValidFrom 2019-07-01 and a clamped start of 2021-05-10 give
               // 2020-07-01.
               return DateFunctions.GetStartOfPeriod(calculationStart, ruleValidFrom, 12);
            case CumulativePeriodType.Quarter:
               return DateFunctions.GetStartOfPeriod(calculationStart, cumulativePeriodStart.Value, 3);
            case CumulativePeriodType.CalculationPeriod:
               return calculationStart;
            default:
               throw new InvalidEnumArgumentException($"Unknown value of CumulativePeriodType {cumulativePeriod}");
         }
      }

      /// <summary>
      /// Finds the latest anchor-aligned boundary at or before date. numberOfMonthsInPeriod must be
      /// positive for the loop to move past date and end.
      /// </summary>
      public static DateTime GetStartOfPeriod(DateTime date, DateTime periodStart, int numberOfMonthsInPeriod)
      {
         // Starts one year before the anchor month/day in date's year so the loop always begins at
         // or before date. Example: date 2021-05-10, anchor 01-01, 3 months gives 2020-01-01, then
         // steps to 2021-04-01. A 29 Feb anchor falls on 28 Feb in a non-leap year.
         var periodBegin = periodStart.Date.AddYears(date.Year - 1 - periodStart.Year);
         var periodBeginOfNextPeriod = periodBegin.AddMonths(numberOfMonthsInPeriod);
         // Because the test is <=, a date exactly on a boundary starts the new period. Date
         // 2021-04-01 with a 01-01 quarterly anchor returns 2021-04-01.
         while (periodBeginOfNextPeriod <= date)
         {
            periodBegin = periodBeginOfNextPeriod;
            periodBeginOfNextPeriod = periodBeginOfNextPeriod.AddMonths(numberOfMonthsInPeriod);
         }
         return periodBegin;
      }

      /// <summary>
      /// Returns the later of the effective valid-from and calculationStart. When a parent date is
      /// given, the earlier of the child and parent dates is used, so the window opens as soon as
      /// either is valid.
      /// </summary>
      public static DateTime GetTotalCalculationPeriodStartDate(DateTime validFrom,
         DateTime calculationStart, DateTime? parentValidFrom = null)
      {
         var calculationPeriodStart = validFrom;
         if (parentValidFrom != null)
         {
            calculationPeriodStart = (validFrom < parentValidFrom ? validFrom : parentValidFrom).Value;
         }

         return calculationPeriodStart > calculationStart ? calculationPeriodStart : calculationStart;
      }

      /// <summary>
      /// Returns the earlier of the effective valid-to and calculationEnd. A null end compares
      /// false, so an open-ended rule yields calculationEnd. With a parent, the later of the two
      /// ends is used, and a null validTo defers to parentValidTo.
      /// </summary>
      public static DateTime GetTotalCalculationPeriodEndDate(DateTime? validTo, DateTime calculationEnd,
         DateTime? parentValidTo = null)
      {
         var calculationPeriodEnd = validTo;

         if (parentValidTo != null)
         {
            calculationPeriodEnd = (validTo != null && validTo > parentValidTo) ? validTo : parentValidTo;
         }

         return calculationPeriodEnd < calculationEnd ? calculationPeriodEnd.Value : calculationEnd;
      }

      /// <summary>
      /// Time of day is ignored. 2021-01-01 to 2021-03-31 is true, while 2021-01-01 to 2021-03-30
      /// is false.
      /// </summary>
      public static bool IsWholeMonths(DateTime start, DateTime end)
      {
         return start.Date == new DateTime(start.Year, start.Month, 1) && end.Date == EndOfMonth(new DateTime(end.Year, end.Month, 1));
      }

      /// <summary>
      /// Returns the first day of the following period. Only Quarter and ActualYear step from
      /// periodStart. Every other type, Year and CalculationPeriod included, returns the day after
      /// defaultEnd, so GetPeriods emits one regular period for them.
      /// </summary>
      public static DateTime AddCumulativePeriod(DateTime periodStart, DateTime defaultEnd, CumulativePeriodType cumulativePeriod)
      {
         switch (cumulativePeriod)
         {
            case CumulativePeriodType.Quarter:
               return periodStart.AddMonths(3);
            case CumulativePeriodType.ActualYear:
               return periodStart.AddYears(1);
            default:
               return defaultEnd.AddDays(1);
         }
      }

      /// <summary>
      /// Returns null when rule is null; bracketHeader must be non-null. The child rule's
      /// valid-from, when there is a child, anchors yearly periods.
      /// </summary>
      public static IList<CumulativePeriod> GetPeriods(RBTMasterHeader rule, RBTMasterHeader childRule,
         RBTBracketHeader bracketHeader, DateTime calculationStart, DateTime calculationEnd)
      {
         if (rule == null)
         {
            return null;
         }
         var periods = new List<CumulativePeriod>();
         var totalCalculationPeriodStart = GetTotalCalculationPeriodStartDate(rule.RBTMasterDetail.DateFrom, calculationStart);
         var totalCalculationPeriodEnd = GetTotalCalculationPeriodEndDate(rule.RBTMasterDetail.DateTo, calculationEnd);
         var currentPeriodStart = GetPartialPreviousPeriodStartDate((CumulativePeriodType)bracketHeader.BracketPeriodID,
            bracketHeader.CumulativePeriodStart,
            childRule?.RBTMasterDetail.DateFrom ?? rule.RBTMasterDetail.DateFrom,
            calculationStart);
         var currentPeriodEnd = calculationStart.AddDays(-1);
         var overallStart = totalCalculationPeriodStart;
         // nextPeriod is stepped from the running period's start, not from overallStart. For a
         // quarter running from 2021-04-01 with a calculation start of 2021-05-10, the first
         // regular period is 2021-05-10 to 2021-06-30.
         var nextPeriod = DateFunctions.AddCumulativePeriod(currentPeriodStart, totalCalculationPeriodEnd, (CumulativePeriodType)bracketHeader.BracketPeriodID);
         // A partial period is added only if the running period began before calculationStart and
         // the stretch spans more than one day. In the example above this is 2021-04-01 to
         // 2021-05-09.
         if (currentPeriodStart < calculationStart && currentPeriodEnd > currentPeriodStart)
         {
            periods.Add(new CumulativePeriod { Start = currentPeriodStart, End = currentPeriodEnd, IsPartialPreviousPeriod = true });
         }

         // When the clamped start lies after the clamped end, no regular periods are added.
         while (overallStart <= totalCalculationPeriodEnd)
         {
            var currentEnd = nextPeriod.AddDays(-1);
            // The last period is cut at the clamped end instead of running to a full period
            // boundary.
            if (totalCalculationPeriodEnd < currentEnd)
            {
               currentEnd = totalCalculationPeriodEnd;
            }
            periods.Add(new CumulativePeriod { Start = overallStart, End = currentEnd, IsPartialPreviousPeriod = false });
            overallStart = nextPeriod;
            nextPeriod = DateFunctions.AddCumulativePeriod(overallStart, totalCalculationPeriodEnd, (CumulativePeriodType)bracketHeader.BracketPeriodID);
         }
         return periods;
      }

      /// <summary>
      /// Returns null for null or empty input, and returns the first period unchanged when it is
      /// not partial. Otherwise it spans from the partial period's start to the second period's
      /// end, so a list that starts with a partial period needs a second entry.
      /// </summary>
      public static CumulativePeriod GetCombinedPartialAndFirstPeriod(IList<CumulativePeriod> periods)
      {
         if (periods == null || periods.Any() == false)
         {
            return null;
         }
         else if (periods.First().IsPartialPreviousPeriod == false)
         {
            return periods.First();
         }
         else
         {
            return new CumulativePeriod { Start = periods.First().Start, End = periods[1].End };
         }
      }

      /// <summary>
      /// Aligns child and parent periods so they can be paired by position. If either side is null
      /// or empty, both are returned untouched. Otherwise both are sorted by start and trimmed to
      /// overlapping periods. If the counts then differ, a placeholder goes to the parent when the
      /// child starts with a partial period, and to the child otherwise. Only one entry is ever
      /// added.
      /// </summary>
      public static (Dictionary<CumulativePeriod, CumulativePeriodTransactions> periodsWithTransactions,
         Dictionary<CumulativePeriod, CumulativePeriodTransactions> parentPeriodsWithTransactions) AdjustParentChildPeriods(Dictionary<CumulativePeriod, CumulativePeriodTransactions> periodsWithTransactions,
         Dictionary<CumulativePeriod, CumulativePeriodTransactions> parentPeriodsWithTransactions)
      {
         if (parentPeriodsWithTransactions == null || !parentPeriodsWithTransactions.Any() ||
             periodsWithTransactions == null || !periodsWithTransactions.Any())
         {
            return (periodsWithTransactions, parentPeriodsWithTransactions);
         }

         var periodsWithOrder = periodsWithTransactions.OrderBy(pair => pair.Key.Start);
         var parentPeriodsWithOrder = parentPeriodsWithTransactions.OrderBy(pair => pair.Key.Start);

         (periodsWithOrder, parentPeriodsWithOrder) = TrimPeriodsToMatch(periodsWithOrder, parentPeriodsWithOrder);

         // Count() and ToDictionary re-run the deferred filter queries each time they are called.
         if (periodsWithOrder.Count() == parentPeriodsWithOrder.Count())
         {
            return (periodsWithOrder.ToDictionary(pair => pair.Key, pair => pair.Value), parentPeriodsWithOrder.ToDictionary(pair => pair.Key, pair => pair.Value));
         }

         if (periodsWithOrder.First().Key.IsPartialPreviousPeriod)
         {
            parentPeriodsWithOrder = AddPreviousPeriod(parentPeriodsWithOrder);
         }
         else
         {
            periodsWithOrder = AddPreviousPeriod(periodsWithOrder);
         }

         return (periodsWithOrder.ToDictionary(pair => pair.Key, pair => pair.Value), parentPeriodsWithOrder.ToDictionary(pair => pair.Key, pair => pair.Value));
      }

      /// <summary>
      /// Keeps on each side only the periods that overlap, by OverlapsRange, at least one period on
      /// the other side. The results stay sorted by start and are evaluated lazily.
      /// </summary>
      private static (IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> periods,
         IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> parentPeriods) TrimPeriodsToMatch(IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> periodsWithOrder,
         IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> parentPeriodsWithOrder)
      {
         var filteredPeriodsWithTransaction =
            periodsWithOrder.Where(period =>
                  parentPeriodsWithOrder.Any(parentPeriod => parentPeriod.Key.OverlapsRange(period.Key)))
               .OrderBy(pair => pair.Key.Start);
         var filteredParentPeriodsWithTransaction =
            parentPeriodsWithOrder.Where(parentPeriod =>
               periodsWithOrder.Any(period => period.Key.OverlapsRange(parentPeriod.Key))).OrderBy(pair => pair.Key.Start);
         return (filteredPeriodsWithTransaction, filteredParentPeriodsWithTransaction);
      }

      /// <summary>
      /// Prepends a one-day partial period on the day before the first start, with empty
      /// transactions. A first start of 2021-01-01 gives a placeholder for 2020-12-31.
      /// </summary>
      private static IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> AddPreviousPeriod(IOrderedEnumerable<KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>> periods)
      {
         var partialDate = periods.First().Key.Start.AddDays(-1);
         var periodsList = periods.ToList();
         periodsList.Insert(0, new KeyValuePair<CumulativePeriod, CumulativePeriodTransactions>(new CumulativePeriod { Start = partialDate, End = partialDate, IsPartialPreviousPeriod = true }, new CumulativePeriodTransactions()));
         return periodsList.OrderBy(pair => pair.Key.Start);
      }

      /// <summary>
      /// Drops the time of day. Example: 2024-02-10 gives 2024-02-29.
      /// </summary>
      public static DateTime EndOfMonth(DateTime date) => new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
   }
}
