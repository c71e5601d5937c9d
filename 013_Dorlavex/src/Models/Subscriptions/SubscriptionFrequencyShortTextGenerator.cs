/*
 * Produces the compact schedule label for a subscription, such as the short frequency name. For
 * alert subscriptions that do not cover every status, it appends the lowercased statuses the alert
 * fires on. The choice between the alert and plain forms reuses the long generator's
 * ShouldGenerateTextForAlert, so both texts agree on which form applies.
 */
using Dorlavex.Master.Constants;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorlavex.Models.Subscriptions
{
    public static class SubscriptionFrequencyShortTextGenerator
    {
        public static string Generate(ISubscription subscription)
        {
            if (subscription == null)
            {
                return null;
            }

            return SubscriptionFrequencyTextGenerator.ShouldGenerateTextForAlert(subscription)
                ? GenerateForAlert(subscription)
                : GenerateForEntity(subscription);
        }

        /// <summary>
        /// An empty or null status list gives the long form's no-status text, as such an alert
        /// is never sent.
        /// </summary>
        public static string GenerateForAlert(ISubscription subscription)
        {
            // An alert result looks like the short frequency, then ", ", then the lowercased
            // "alert only on" text filled with the status list.
            var alertStatuses = subscription.Schedule.AlertStatuses;
            if (alertStatuses == null || alertStatuses.Count == 0)
            {
                return Language.SubscriptionEmail_ScheduleText_AlertNoStatuses;
            }
            string alertOnlyOn = ", " + String.Format(
                Language.Subscription_Schedule_Frequency_AlertOnlyOn.ToLower(CultureInfo.CurrentCulture),
                GetShortAlertStatusString(alertStatuses)
            );

            var frequency = subscription.Schedule.Frequency;
            switch (frequency)
            {
                case "Daily": return Language.Subscription_Schedule_Frequency_DailyShort + alertOnlyOn;
                case "Monthly": return Language.Subscription_Schedule_Frequency_MonthlyShort + alertOnlyOn;
                case "OnScheduledDatabaseBuild": return Language.Subscription_Schedule_Frequency_OnScheduledDatabaseBuildShort + alertOnlyOn;
                // Frequencies other than the three named ones are used directly as a language key,
                // for example a weekday.
                default: return Language.GetValueOrDefault(frequency) + alertOnlyOn;
            }
        }

        /// <summary>
        /// No alert check is made here, so calling this for an alert subscription gives just the
        /// frequency label.
        /// </summary>
        public static string GenerateForEntity(ISubscription subscription)
        {
            var frequency = subscription.Schedule.Frequency;
            switch (frequency)
            {
                case "Daily": return Language.Subscription_Schedule_Frequency_DailyShort;
                case "Monthly": return Language.Subscription_Schedule_Frequency_MonthlyShort;
                case "OnScheduledDatabaseBuild": return Language.Subscription_Schedule_Frequency_OnScheduledDatabaseBuildShort;
                default: return Language.GetValueOrDefault(frequency);
            }
        }

        /// <summary>
        /// Sorts the caller's list in place with AlertStatusComparer, then joins all but the last
        /// status with ", " and adds the localised "or" before the last one. For example, three
        /// statuses give "a, b or c", and one status gives just its word. A status outside the four
        /// keys throws KeyNotFoundException. An empty list makes GetRange(0, -1) throw, which is
        /// why GenerateForAlert checks for empty first.
        /// </summary>
        public static string GetShortAlertStatusString(List<string> alertStatuses)
        {
            Dictionary<string, string> languageMap = new Dictionary<string, string> { { "Red", Language.Red.ToLower(CultureInfo.CurrentCulture) },
                { "Yellow", Language.Yellow.ToLower(CultureInfo.CurrentCulture) },
                { "Green", Language.Green.ToLower(CultureInfo.CurrentCulture) },
                { "None", Language.Undefined.ToLower(CultureInfo.CurrentCulture) }
            };

            alertStatuses.Sort(new AlertStatusComparer());

            if (alertStatuses.Count == 1)
            {
                return languageMap[alertStatuses.First()];
            }
            return String.Join(", ", alertStatuses.GetRange(0, alertStatuses.Count - 1).Select(a => languageMap[a])) + ' ' +
                Language.Or.ToLower(CultureInfo.CurrentCulture) + ' ' +
                languageMap[alertStatuses.Last()];
        }
    }
}
