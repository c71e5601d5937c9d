using Dorlavex.CRM.Models;
using Dorlavex.Models.CRMEmail;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.CRM
{
    /// <summary>
    /// One block of the agenda email: either a day from local midnight to 23:59 in the user's
    /// time zone, or the overdue block. Activities are shown in the user's time zone.
    /// </summary>
    public class AgendaDay
    {
        private readonly TimeZoneInfo timeZone;

        /// <summary>
        /// A day; start and end are local times in the given zone.
        /// </summary>
        public AgendaDay(DateTime startOfDay, DateTime endOfDay, TimeZoneInfo timeZone)
        {
            this.timeZone = timeZone;
            StartOfDay = startOfDay;
            EndOfDay = endOfDay;
            Title = startOfDay.ToString("dddd d MMMM");
        }

        /// <summary>
        /// The overdue block: totalResults overdue activities in all, hasMoreResults when not all
        /// of them are listed.
        /// </summary>
        public AgendaDay(int totalResults, bool hasMoreResults, TimeZoneInfo timeZone)
        {
            this.timeZone = timeZone;
            Overdue = true;
            TotalResults = totalResults;
            HasMoreResults = hasMoreResults;
            Title = Language.Overdue;
        }

        public List<AgendaActivity> Activities { get; set; } = new List<AgendaActivity>();

        public DateTime? EndOfDay { get; }

        public bool HasMoreResults { get; }

        public bool Overdue { get; }

        public DateTime? StartOfDay { get; }

        public string Title { get; }

        public int TotalResults { get; }

        /// <summary>
        /// Adds the activities that fall on this day (all of them for the overdue block), each
        /// with its group, its times in the user's zone, its type and a link to it.
        /// </summary>
        public void ConstructDaysActivitiesFromEntityList(IEnumerable<Activity> activities, AppContext appContext)
        {
            var activityTypes = appContext.CRM.ActivityTypes.GetAll().ToDictionary(t => t.ID, t => t.Name);
            var applicationUrl = appContext.ApplicationUrl;

            foreach (var activity in activities)
            {
                var start = ToLocal(activity.Start);
                var end = ToLocal(activity.End);
                var date = ToLocal(activity.Date);

                var group = Overdue ? DayGroup.Overdue : GetGroup(start, end, date.Value);
                if (group == null)
                    continue;

                Activities.Add(new AgendaActivity
                {
                    ID = activity.ID,
                    Group = group.Value,
                    Start = start,
                    End = end,
                    Date = date.Value,
                    Subject = activity.Subject,
                    Location = activity.Location,
                    Type = activityTypes.TryGetValue(activity.TypeID, out var typeName) ? typeName : null,
                    Time = FormatTime(group.Value, start, end, date.Value),
                    Url = string.IsNullOrEmpty(applicationUrl)
                        ? null
                        : new Uri(new Uri(applicationUrl), CRMUtilities.GenerateRelativeUriForEntity("Activity", activity.ID)).ToString()
                });
            }
        }

        /// <summary>
        /// How an activity falls on this day, or null when it does not: a span covering the whole
        /// day is all day; one that starts before the day ends on it, one that ends after it starts
        /// and continues. An activity with only an end (a task) ends on the day of its end; one with
        /// neither start nor end is all day on its date.
        /// </summary>
        private DayGroup? GetGroup(DateTime? start, DateTime? end, DateTime date)
        {
            var dayStart = StartOfDay.Value;
            var dayEnd = EndOfDay.Value;

            bool OnDay(DateTime moment) => moment >= dayStart && moment <= dayEnd;

            if (start.HasValue && end.HasValue)
            {
                if (start.Value > dayEnd || end.Value < dayStart)
                    return null;
                if (start.Value <= dayStart && end.Value >= dayEnd)
                    return DayGroup.AllDay;
                if (start.Value < dayStart)
                    return DayGroup.Ends;
                return end.Value <= dayEnd ? DayGroup.StartsAndEnds : DayGroup.StartsAndContinues;
            }

            if (end.HasValue)
                return OnDay(end.Value) ? DayGroup.Ends : (DayGroup?)null;

            if (start.HasValue)
                return OnDay(start.Value) ? DayGroup.StartsAndEnds : (DayGroup?)null;

            return OnDay(date) ? DayGroup.AllDay : (DayGroup?)null;
        }

        private static string FormatTime(DayGroup group, DateTime? start, DateTime? end, DateTime date)
        {
            switch (group)
            {
                case DayGroup.Overdue:
                    return date.ToString("g");
                case DayGroup.AllDay:
                    return Language.AllDay;
                case DayGroup.Ends:
                    return Language.Ends + " " + (end ?? date).ToString("t");
                case DayGroup.StartsAndContinues:
                    return Language.Starts + " " + (start ?? date).ToString("t");
                default:
                    return end.HasValue ? start.Value.ToString("t") + " - " + end.Value.ToString("t") : (start ?? date).ToString("t");
            }
        }

        private DateTime? ToLocal(DateTime? utc)
        {
            return utc.HasValue ? TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc.Value, DateTimeKind.Utc), timeZone) : (DateTime?)null;
        }
    }
}
