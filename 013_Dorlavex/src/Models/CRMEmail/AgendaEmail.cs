/*
 * Builds a user's CRM agenda email by filling a Handlebars template with an optional overdue
 * section and then the days from today onward in the user's time zone. The constructor resolves
 * the CRM user once, and both the overdue and the daily queries use it. Each day collects its
 * activities from one grid query that spans all displayed days.
 */
using HandlebarsDotNet;
using Dorlavex.CRM.Models;
using Dorlavex.Master.Models;
using Dorlavex.Models.CRM;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.CRMEmail
{
    public class AgendaEmail
    {
        private User User { get; set; }
        private CRMUser CRMUser { get; set; }
        private AppContext AppContext { get; set; }

        /// <summary>
        /// The count of days shown starting from today, so 2 covers today and tomorrow.
        /// </summary>
        private const int NUMBER_OF_DAYS_TO_DISPLAY = 2;

        public AgendaEmail(User user, AppContext appContext)
        {
            AppContext = appContext;
            User = user;
            CRMUser = appContext.ModelToCRMUser(User);
        }
        /// <summary>
        /// The overdue day is added before the regular days, so it comes first in the email. The
        /// template is compiled again on every call.
        /// </summary>
        public string GenerateAgendaBody()
        {
            //Pass data into template
            var agendaModel =
                new
                {
                    Days = new List<AgendaDay>(),
                    Language = Language.AsDictionary(),
                    ViewUrl = AppContext.ApplicationUrl + "/CRM/Home/Agenda",
                    Greeting = string.Format(Language.Hi_, User.Name)
                };

            //Construct overdue day
            var overdueDay = ConstructOverdueDay();

            // An overdue day with no activities is skipped, so the email never shows an empty
            // overdue section.
            if (overdueDay.Activities.Any())
                agendaModel.Days.Add(overdueDay);
            //Construct all remaining days
            agendaModel.Days.AddRange(ConstructBaseAgendaDays());

            //fill template with data
            var template = Handlebars.Compile(Content.email.EmailTemplates.CRMAgenda);
            return template(agendaModel);
        }

        private List<AgendaDay> ConstructBaseAgendaDays()
        {
            var agendaDays = new List<AgendaDay>();

            // Takes local midnight in the user's zone and converts it back to UTC for the query
            // start. For example, at 23:30 UTC in a UTC+2 zone, local time is 01:30 the next day,
            // and the start becomes 22:00 UTC.
            var startOfToday = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, User.TimeZoneInfo).Date;
            var startOfTodayUTC = TimeZoneInfo.ConvertTimeToUtc(startOfToday, User.TimeZoneInfo);

            //construct a day for each range of dates in future
            for (int i = 0; i < NUMBER_OF_DAYS_TO_DISPLAY; i++)
            {
                // Each day runs from local midnight to 23:59 local time, one minute before the
                // next midnight.
                agendaDays.Add(new AgendaDay(startOfToday.AddDays(i), startOfToday.AddDays(i + 1).AddMinutes(-1), User.TimeZoneInfo));
            }

            //Get all activities for these days
            DateTime endOfLastAgendaDay = TimeZoneInfo.ConvertTimeToUtc(agendaDays.Last().EndOfDay.Value, User.TimeZoneInfo);
            // One query covers every displayed day, and each day then filters its own activities
            // from the shared list.
            var activitiesGridRequest = CRMUtilities.NewActivitiesGridRequestForUserAndDateRange(CRMUser, startOfTodayUTC, endOfLastAgendaDay, true);
            var (results, _) = AppContext.CRM.Activities.GetGridForUser(User.ID, activitiesGridRequest);
            var allActivities = AppContext.CRM.Activities.GetActivityModelListFromDataTable(results);

            foreach (var day in agendaDays.Where(i => !i.Overdue))
            {
                day.ConstructDaysActivitiesFromEntityList(allActivities, AppContext);
                var agendaActivityGroups = day.Activities.GroupBy(l => l.Group).OrderBy(a => a.Key);

                var activitiesEndingThisDay = agendaActivityGroups.FirstOrDefault(a => a.Key == DayGroup.Ends)?.ToList();
                activitiesEndingThisDay = activitiesEndingThisDay?.OrderBy(a => a.End).ToList();

                // GroupBy keeps the original order inside each group, and the stable OrderBy on
                // the group key puts groups in DayGroup order. Flattening therefore sorts
                // activities by group without reshuffling them within a group.
                day.Activities = agendaActivityGroups.SelectMany(i => i).ToList();
            }
            return agendaDays;
        }

        private AgendaDay ConstructOverdueDay()
        {
            // The overdue cutoff comes from system settings, and 10 is passed as the page size for
            // this request.
            var overdueGridRequest = CRMUtilities.NewGridRequestForOverdueActivities(CRMUser, AppContext.Master.SystemSettingsRepository.CRM_Overdue_Date_Threshold, 10);
            var (results, totalresults) = AppContext.CRM.Activities.GetGridForUser(User.ID, overdueGridRequest);

            // The second argument is true when the total count is greater than the request's Take.
            // For example, 14 overdue activities with Take 10 mark the day as having more than it
            // lists.
            AgendaDay overdueDay = new AgendaDay(totalresults, totalresults > overdueGridRequest.Take, User.TimeZoneInfo);
            overdueDay.ConstructDaysActivitiesFromEntityList(AppContext.CRM.Activities.GetActivityModelListFromDataTable(results), AppContext);
            return overdueDay;
        }
    }
}
