/*
 * Produces the full localised sentence describing when a subscription is sent, used in the
 * subscription email body. Alert favourites whose selected statuses do not cover all four get a
 * sentence naming the statuses. Every other subscription gets a plain daily, monthly, weekly or
 * on-build sentence. Both forms format the stored time with the current culture's short time
 * pattern.
 */
using System;
using System.Linq;
using Dorlavex.Master;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Subscriptions
{
    public static class SubscriptionFrequencyTextGenerator
    {
        public static String Generate(ISubscription subscription)
        {
            if (subscription == null)
            {
                return null;
            }

            return ShouldGenerateTextForAlert(subscription) ? GenerateForAlert(subscription) : GenerateForFavourite(subscription);
        }

        /// <summary>
        /// A missing favourite or a non-alert query gives false. An alert with all four statuses
        /// selected also gives false, because it fires on every outcome and is described like an
        /// ordinary schedule.
        /// </summary>
        public static Boolean ShouldGenerateTextForAlert(ISubscription subscription)
        {
            return (subscription.Favourite?.QueryXml.IsAlert() ?? false) && !HaveAllAlertsBeenSelected(subscription);
        }

        private static String GenerateForAlert(ISubscription subscription)
        {
            SubscribeSchedule schedule = subscription.Schedule;
            // The stored time's ticks are placed on DateTime's minimum date so that the "t" format
            // yields the current culture's short time. With no time set, the value is null, and
            // String.Format renders it as empty.
            var scheduledTimeString = schedule.Time.HasValue ? new DateTime(schedule.Time.Value.Ticks).ToString("t") : null;

            var alertStatuses = schedule.AlertStatuses;
            if (alertStatuses == null || alertStatuses.Count == 0)
            {
                return Language.SubscriptionEmail_ScheduleText_AlertNoStatuses;
            }

            var alertStatusString = GetAlertStatusString(alertStatuses);
            switch (schedule.Frequency)
            {
                case "Daily":
                    return String.Format(Language.SubscriptionEmail_ScheduleText_AlertDaily, scheduledTimeString, alertStatusString);
                case "Monthly":
                    // A missing day of month is shown as 1.
                    return String.Format(Language.SubscriptionEmail_ScheduleText_AlertMonthly, subscription.Schedule.DayOfMonth ?? 1, scheduledTimeString, alertStatusString);
                case "OnScheduledDatabaseBuild":
                    return String.Format(Language.SubscriptionEmail_ScheduleText_AlertOnScheduledDatabaseBuild, alertStatusString);
                // Any other frequency is treated as a weekday key and looked up in the language
                // resources to fill the weekly sentence.
                default:
                    var scheduleDay = Language.GetValueOrDefault(schedule.Frequency);
                    return String.Format(Language.SubscriptionEmail_ScheduleText_AlertWeekly, scheduleDay, scheduledTimeString, alertStatusString);
            }
        }

        private static String GenerateForFavourite(ISubscription subscription)
        {
            SubscribeSchedule schedule = subscription.Schedule;
            var scheduledTimeString = schedule.Time.HasValue ? new DateTime(schedule.Time.Value.Ticks).ToString("t") : null;

            switch (schedule.Frequency)
            {
                case "Daily": 
                    return String.Format(Language.SubscriptionEmail_ScheduleText_Daily, scheduledTimeString);
                case "Monthly":
                    return String.Format(Language.SubscriptionEmail_ScheduleText_Monthly, schedule.DayOfMonth ?? 1, scheduledTimeString);
                case "OnScheduledDatabaseBuild":
                    // The on-build sentence takes no time or day, because sending follows the
                    // database build.
                    return String.Format(Language.SubscriptionEmail_ScheduleText_OnScheduledDatabaseBuild);
                default:
                    var scheduleDay = Language.GetValueOrDefault(schedule.Frequency);
                    return String.Format(Language.SubscriptionEmail_ScheduleText_Weekly, scheduleDay, scheduledTimeString);
            }
        }

        /// <summary>
        /// This matches the short generator's helper. It sorts the schedule's own list in place, so
        /// the stored order changes, and it joins the statuses as "a, b or c". Unknown statuses
        /// throw KeyNotFoundException.
        /// </summary>
        private static string GetAlertStatusString(System.Collections.Generic.List<string> alertStatuses)
        {
            System.Collections.Generic.Dictionary<string, string> languageMap = new System.Collections.Generic.Dictionary<string, string> { { "Red", Language.Red.ToLower(System.Globalization.CultureInfo.CurrentCulture) },
                { "Yellow", Language.Yellow.ToLower(System.Globalization.CultureInfo.CurrentCulture) },
                { "Green", Language.Green.ToLower(System.Globalization.CultureInfo.CurrentCulture) },
                { "None", Language.Undefined.ToLower(System.Globalization.CultureInfo.CurrentCulture) }
            };

            alertStatuses.Sort(new AlertStatusComparer());

            if (alertStatuses.Count == 1)
            {
                return languageMap[alertStatuses.First()];
            }
            return String.Join(", ", alertStatuses.GetRange(0, alertStatuses.Count - 1).Select(a => languageMap[a])) + ' ' +
                Language.Or.ToLower(System.Globalization.CultureInfo.CurrentCulture) + ' ' +
                languageMap[alertStatuses.Last()];
        }

        private static bool HaveAllAlertsBeenSelected(ISubscription subscription)
        {
            // A null list compares as null, which is not equal to 4, so it counts as not all
            // selected. Exactly four entries is taken as every status chosen.
            return subscription.Schedule.AlertStatuses?.Count == 4;
        }
    }
}
