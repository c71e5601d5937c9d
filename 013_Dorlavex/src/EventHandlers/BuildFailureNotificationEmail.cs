/*
 * Builds and sends an HTML email, one per recipient, to report a failed database build. Send walks
 * the Receivers list. For each receiver, GenerateData renders localized strings under that
 * receiver's culture and converts the event moment into the receiver's time zone.
 * GenerateEmailBody then fills a Handlebars template with that data, and SendEmailAction delivers
 * the result. The compiled template is cached on the instance, so one object reuses it across
 * receivers, and a failure for one receiver is reported through EventNotify while the loop moves
 * on to the next.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Events;
using HandlebarsDotNet;
using NLog;
using Dorlavex.Content.email;
using Dorlavex.Master.Events;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using Shared.EventBus;

namespace Dorlavex.EventHandlers
{
    public class BuildFailureNotificationEmail
    {
        public BuildFailureNotificationEmail()
        {
        }

        /// <summary>
        /// Sets every dependency at once. The parameterless constructor leaves them all null, so a
        /// caller using it must set ApplicationUrl, DatabaseBuildEvent, Receivers and
        /// SendEmailAction before calling Send. EventNotify has no setter, so it stays null unless
        /// it is passed here.
        /// </summary>
        public BuildFailureNotificationEmail(string applicationUrl, BuildFailureEvent buildEvent, List<Receiver> receivers, Action<string, string, string> sendEmailAction, Action<IEvent> eventNotify)
        {
            this.EventNotify = eventNotify;
            this.ApplicationUrl = applicationUrl;
            this.DatabaseBuildEvent = buildEvent;
            Receivers = receivers;
            this.SendEmailAction = sendEmailAction;
        }

        public string ApplicationUrl { get; set; }
        public BuildFailureEvent DatabaseBuildEvent { get; set; }
        public List<Receiver> Receivers { get; set; }
        public Action<string, string, string> SendEmailAction { get; set; }
        /// <summary>
        /// Holds the compiled template after the first GenerateEmailBody call, so the template is
        /// compiled at most once per instance.
        /// </summary>
        private HandlebarsTemplate<dynamic, string> _handlebarsTemplate { get; set; }
        private Action<IEvent> EventNotify { get; }

        public Data GenerateData(string culture, TimeZoneInfo timeZoneInfo)
        {
            bool hasApplicationUrl;

            // The Language lookups below must run inside this scope so that they resolve in the
            // receiver's culture rather than the thread's culture.
            using (CultureContext.AsCulture(culture))
            {
                hasApplicationUrl = !string.IsNullOrWhiteSpace(ApplicationUrl);

                var data = new Data();
                // The event moment is treated as UTC and shifted into the receiver's zone. For
                // example, 22:30 UTC for a receiver at UTC+2 prints as 00:30 on the next day. The
                // date pattern is fixed and does not follow the culture.
                data.Moment = string.Format(Language.TheBuildFailedAt_, TimeZoneInfo.ConvertTimeFromUtc(DatabaseBuildEvent.Moment, timeZoneInfo).ToString("yyyy-MM-dd HH:mm"));
                data.Subject = $"{Language.Dorlavex} {Language.DatabaseBuildFailure} [{DatabaseBuildEvent.DatabaseTitle}]";
                data.NotificationPreferencesTitle = Language.UpdateNotificationPreferences;
                // Links are built only when ApplicationUrl is not blank; otherwise they are empty
                // strings. The appended paths start with '/', so ApplicationUrl must not end with
                // one.
                data.NotificationPreferencesUrl = hasApplicationUrl ? ApplicationUrl + "/Home/Settings" : "";
                data.Title = DatabaseBuildEvent.DatabaseTitle;
                data.TitleUrl = hasApplicationUrl ? $"{ApplicationUrl}/Administration/Database/Index/{DatabaseBuildEvent.DatabaseID}" : "";

                return data;
            }
        }

        public string GenerateEmailBody(Data data)
        {
            if (_handlebarsTemplate == null)
            {
                _handlebarsTemplate = Handlebars.Compile(EmailTemplates.BuildFailureNotification);
            }

            return _handlebarsTemplate(data);
        }

        public void Send()
        {
            // An empty list returns without sending anything. A null Receivers list would throw
            // here.
            if (Receivers.Count == 0)
            {
                return;
            }

            foreach (var receiver in Receivers)
            {
                // Each receiver gets its own try block, so a rendering or sending error for one
                // address does not stop delivery to the rest.
                try
                {
                    var data = GenerateData(receiver.Culture, receiver.TimeZoneInfo);
                    var htmlBody = GenerateEmailBody(data);

                    SendEmailAction(receiver.Email, data.Subject, htmlBody);
                }
                catch (Exception exception)
                {
                    // When EventNotify is null, the exception is swallowed with no report.
                    EventNotify?.Invoke(new ErrorOccurredEvent()
                    {
                        Subdomain = DatabaseBuildEvent.Subdomain,
                        Exception = exception,
                        AdditionalDetail = $"Sending sync failure notification email to {receiver.Username} failed."
                    });
                }
            }
        }

        /// <summary>
        /// Values bound by name into the Handlebars template; every field is a finished,
        /// already-localized string.
        /// </summary>
        public class Data
        {
            public string Moment { get; set; }
            public string NotificationPreferencesTitle { get; set; }
            public string NotificationPreferencesUrl { get; set; }
            public string Subject { get; set; }
            public string Title { get; set; }
            public string TitleUrl { get; set; }
        }

        /// <summary>
        /// One recipient, with the culture and time zone used to localize that recipient's copy of
        /// the email.
        /// </summary>
        public class Receiver
        {
            public string Culture { get; set; }
            public string Email { get; set; }
            public TimeZoneInfo TimeZoneInfo { get; set; }
            public string Username { get; set; }
        }
    }
}
