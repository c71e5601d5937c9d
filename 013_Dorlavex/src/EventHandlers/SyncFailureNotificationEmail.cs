using System;
using System.Collections.Generic;
using System.Linq;
using HandlebarsDotNet;
using Dorlavex.Content.email;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Events;

namespace Dorlavex.EventHandlers
{
    public class SyncFailureNotificationEmail
    {
        /// <summary>
        /// Constructor for the SyncFailureNotificationEmail class. This will setup the email template
        /// ready for Send() to be triggered. 
        /// </summary>
        /// <param name="syncEndEvent">SyncType/Status data</param>
        /// <param name="source">SourceDTO</param>
        /// <param name="failedItems">List of failed items</param>
        /// <param name="receivers">UserDTOs who should receive the notification</param>
        /// <param name="applicationUrl">Base dorlavex url to link to</param>
        /// <param name="sendEmailAction">Email sending service for sending email</param>
        /// <param name="eventNotify">Error handling</param>
        public SyncFailureNotificationEmail(SyncSourceSyncEndedEvent syncEndEvent, SourceDto source, IEnumerable<ItemDto> failedItems, List<Receiver> receivers, string applicationUrl, Action<string, string, string> sendEmailAction, Action<Shared.EventBus.IEvent> eventNotify)
        {
            SyncEndEvent = syncEndEvent;
            Source = source;
            FailedItems = failedItems;
            Receivers = receivers;
            ApplicationUrl = applicationUrl?.TrimEnd('/');

            // Both callbacks are required; the other arguments are not checked. Receivers must be
            // non-null, or Send throws on Count.
            SendEmailAction = sendEmailAction ?? throw new ArgumentNullException(nameof(sendEmailAction));
            EventNotify = eventNotify ?? throw new ArgumentNullException(nameof(eventNotify));

            // Compiled once per instance and reused for every receiver.
            HandlebarsTemplate = Handlebars.Compile(EmailTemplates.SyncFailureNotification);
        }

        private string ApplicationUrl { get; set; }

        private Action<Shared.EventBus.IEvent> EventNotify { get; }

        private IEnumerable<ItemDto> FailedItems { get; }

        private HandlebarsTemplate<object, string> HandlebarsTemplate { get; }

        private List<Receiver> Receivers { get; set; }

        private Action<string, string, string> SendEmailAction { get; }

        private SourceDto Source { get; }

        private SyncSourceSyncEndedEvent SyncEndEvent { get; }

        /// <summary>
        /// If you want to use the Send() method and send out the email for each UserDTO in the list of receivers,
        /// This shouldn't be needed. Generate email data object for sending to the email template.
        /// </summary>
        /// <param name="culture">All translated text will be culture aware</param>
        /// <param name="timeZoneInfo">Utc time timezone offset as well as daylight savings timezone</param>
        /// <returns>A data object ready to be passed into the Handlebars templating engine</returns>
        public Data GenerateData(string culture, TimeZoneInfo timeZoneInfo)
        {
            // Language resources are read inside this culture scope, so each receiver gets their
            // own translation.
            using (Shared.CultureContext.AsCulture(culture))
            {
                // A missing or blank URL gives empty link strings instead of relative links.
                var isLinkified = !string.IsNullOrWhiteSpace(ApplicationUrl);
                return new Data
                {
                    FailedItemsTitle = Language.FailedItems_,
                    FailedItemsNames = FailedItems?.Select((i) => i.Name).OrderBy((n) => n).ToList() ?? new List<string>(),
                    Moment = string.Format(Language.TheSyncFailedAt_, TimeZoneInfo.ConvertTimeFromUtc(SyncEndEvent.Moment, timeZoneInfo).ToString("yyyy-MM-dd HH:mm")),
                    Subject = Language.Dorlavex + " " + Language.SyncFailure + " [" + Source.Name + "]",
                    NotificationPreferencesTitle = Language.UpdateNotificationPreferences,
                    NotificationPreferencesUrl = isLinkified ? ApplicationUrl + @"/Home/Settings" : "",
                    Title = Source.Name,
                    TitleUrl = isLinkified ? $"{ApplicationUrl}/Administration/SyncSource/Index/{Source.ID}" : ""
                };
            }
        }

        /// <summary>
        /// Generates the email body that should be used with this class
        /// </summary>
        /// <param name="data">Object created using GenerateData method in this class</param>
        /// <returns>The HTML or email body text used for the email content</returns>
        public string GenerateEmailBody(Data data)
        {
            return HandlebarsTemplate?.Invoke(data);
        }

        /// <summary>
        /// Sends emails to each receiver the generated email body. This will
        /// also generate the email message for each receiver so each user will have an email
        /// which reflects their own language, timezone and url.
        /// </summary>
        public void Send()
        {
            // With no receivers nothing is generated or sent.
            if (Receivers.Count == 0) return;

            foreach (var receiver in Receivers)
            {
                // A failure for one receiver is reported and the loop goes on to the others.
                try
                {
                    var data = GenerateData(receiver.Culture, receiver.TimeZoneInfo);

                    var body = GenerateEmailBody(data);

                    SendEmailAction?.Invoke(receiver.Email, data.Subject, body);
                }
                catch (Exception ex)
                {
                    EventNotify?.Invoke(new Dorlavex.Master.Events.ErrorOccurredEvent{ Subdomain = SyncEndEvent.Subdomain, Exception = ex, AdditionalDetail = "Sending sync failure notification email to " + receiver.Username + " failed."});
                }

            }
        }

        /// <summary>
        /// Data object for receivers of the email notification. Allows the system to generate email content
        /// specific for each receiver.
        /// </summary>
        public class Data
        {
            public List<string> FailedItemsNames { get; set; }

            public string FailedItemsTitle { get; set; }

            public string Moment { get; set; }

            public string NotificationPreferencesTitle { get; set; }

            public string NotificationPreferencesUrl { get; set; }

            public string Subject { get; set; }

            public string Title { get; set; }

            public string TitleUrl { get; set; }
            
        }

        /// <summary>
        /// Minimal culture, email, timeZone and username data to generate and send an email to a user
        /// with the appropriate timezone and language preferences.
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
