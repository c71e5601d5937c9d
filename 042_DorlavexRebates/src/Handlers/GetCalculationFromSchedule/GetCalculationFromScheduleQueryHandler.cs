/*
 * Builds a scheduled Calculation for a project from a Schedule and the current UTC time. Handle
 * converts that time into the schedule's local calculation date and derives a transaction range
 * from it. It then caps the range at twelve months and reads the rebate IDs to include from the
 * injected master-header set. Only GetValidRebateIDs touches that set, and the date helpers depend
 * only on their arguments.
 */
using Shared;
using Shared.CQS;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using System;
using System.Data.Entity;
using Dorlavex.MultiLingual.LanguageResources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dorlavex.Rebates.Handlers.GetCalculationFromSchedule
{
    public class GetCalculationFromScheduleQuery : IQuery<Calculation>
    {
        public DateTime CurrentDate { get; set; }

        public int ProjectID { get; set; }

        public Schedule Schedule { get; set; }
    }

    public class GetCalculationFromScheduleQueryHandler : IQueryHandler<GetCalculationFromScheduleQuery, Calculation>
    {
        private DbSet<RBTMasterHeader> DbMasterHeaders;

        public GetCalculationFromScheduleQueryHandler(DbSet<RBTMasterHeader> dbMasterHeaders)
        {
            DbMasterHeaders = dbMasterHeaders;
        }

        public Calculation Handle(GetCalculationFromScheduleQuery query)
        {
            var calculationDate = GetCalculationDate(query.Schedule, query.CurrentDate);
            var (transactionStartDate, transactionEndDate) = LimitRangeTo12MonthsFromStartDate(GetDateRange(calculationDate, query.Schedule));

            return new Calculation
            {
                RebateIDs = GetValidRebateIDs(query.ProjectID, query.Schedule),
                SetupID = query.ProjectID,
                IsScheduled = true,
                Description = $"{Language.ScheduledCalculation} {calculationDate}",
                CalculationDate = calculationDate,
                TransactionStartDate = transactionStartDate,
                TransactionEndDate = transactionEndDate
            };
        }

        private static DateTime GetCalculationDate(Schedule schedule, DateTime utcDate)
        {
            // A schedule with no timezone is treated as UTC, so only the Yesterday shift can
            // change the date.
            var timezone = schedule.Timezone ?? "UTC";
            // On Windows the IANA zone name goes through Utilities.IanaToWindows before lookup,
            // and on other platforms it is used as given.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                timezone = Utilities.IanaToWindows(timezone);
            }

            // FindSystemTimeZoneById throws TimeZoneNotFoundException for an unknown id, so a bad
            // stored zone fails the whole query.
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timezone);
            // ConvertTimeFromUtc rejects a DateTime whose Kind is Local, so CurrentDate must be
            // UTC or Unspecified.
            var datetime = TimeZoneInfo.ConvertTimeFromUtc(utcDate, timeZoneInfo);

            // The day is subtracted after conversion, so the local day decides the date, and the
            // time of day is kept.
            if (schedule.CalculationDate == CalculationDate.Yesterday)
            {
                datetime = datetime.AddDays(-1);
            }
            return datetime;
        }

        /// <summary>
        /// Only month and year offsets move the date, and any other offset type returns the
        /// calculation date unchanged. AddMonths clamps to the month end: the 31st plus one month
        /// in a 30-day month gives the 30th.
        /// </summary>
        private DateTime ApplyOffset(DateTime datetime, TransactionOffsetType type, int offset)
        {
            switch (type)
            {
                case TransactionOffsetType.Months:
                    return datetime.AddMonths(offset);
                case TransactionOffsetType.Years:
                    return datetime.AddYears(offset);
                default:
                    return datetime;
            }
        }

        private (DateTime, DateTime) GetDateRange(DateTime calculationDate, Schedule schedule)
        {
            switch (schedule.TransactionRange)
            {
                case TransactionRange.MonthOfCalculationDate:
                    // The start is midnight on the first of the calculation month, and the end
                    // comes from DateFunctions.EndOfMonth.
                    return (new DateTime(calculationDate.Year, calculationDate.Month, 1), DateFunctions.EndOfMonth(calculationDate));
                // Each end uses its fixed date when set, otherwise the offset from the calculation
                // date. Without a fixed date, a null offset type or offset makes .Value throw
                // InvalidOperationException.
                case TransactionRange.Custom:
                    return (
                        schedule.TransactionStartFixed.HasValue ? schedule.TransactionStartFixed.Value :
                            ApplyOffset(calculationDate, schedule.TransactionStartOffsetType.Value, schedule.TransactionStartOffset.Value),
                        schedule.TransactionEndFixed.HasValue ? schedule.TransactionEndFixed.Value :
                            ApplyOffset(calculationDate, schedule.TransactionEndOffsetType.Value, schedule.TransactionEndOffset.Value)
                        );
                // Any other range yields MinValue for both ends, which the twelve-month cap leaves
                // untouched.
                default:
                    return (DateTime.MinValue, DateTime.MinValue);
            }
        }

        private List<int> GetValidRebateIDs(int projectId, Schedule schedule)
        {
            // Only ActiveValidNonParent produces a list, and every other selection leaves
            // RebateIDs null.
            if (schedule.Selection == ScheduleSelection.ActiveValidNonParent)
            {
                // Headers named as some header's Parent, in any project, are excluded, so only
                // non-parent rebates remain.
                var parentIDs = DbMasterHeaders.Where(e => e.Parent != null).Select(e => e.Parent.ID).ToList();
                return DbMasterHeaders.Where(rebate => rebate.SetupID == projectId
                                                    && rebate.Active == true
                                                    && !parentIDs.Contains(rebate.ID))
                                                    .Select(rebate => rebate.ID).ToList();
            }
            return null;
        }

        // Limit date range to 12 months from start date
        private (DateTime, DateTime) LimitRangeTo12MonthsFromStartDate((DateTime, DateTime) dateRange)
        {
            // An end on or after start plus twelve months is pulled back to the day before that
            // point. For example, a start on the 15th gives an end no later than the 14th twelve
            // months on.
            if (dateRange.Item2 >= dateRange.Item1.AddMonths(12))
            {
                dateRange.Item2 = dateRange.Item1.AddMonths(12).AddDays(-1);
            }
            return dateRange;
        }
    }
}
