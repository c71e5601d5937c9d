using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Server.Events;
using Shared.Email;
using System;
using Dorlavex.Identity;
using Shared.EventBus;
using Shared.Helpers;
using Shared.Logging.Logger.ApplicationErrors;

namespace Dorlavex.EventHandlers
{
    public class SyncFailureNotificationEventHandler
        : IEventHandler
    {
        public SyncFailureNotificationEventHandler(AppContext appContext)
        {
            AppContext = appContext;    
        }

        private AppContext AppContext { get; set; }

        /// <summary>
        /// Retrieves a list of SyncFailureNotificationEmail.Receiver with the required culture, email, timezone and username data to create a valid notification email
        /// </summary>
        /// <param name="userContext">User context to pull list of users from</param>
        /// <param name="defaultLanguage">Default language to use if the users language has not been set</param>
        /// <returns></returns>
        public static List<SyncFailureNotificationEmail.Receiver> GetReceivers(UserContext userContext, string defaultLanguage)
        {
            // Reads users without an auth check, since it runs in a background task with no
            // signed-in user.
            var users = userContext.WithoutAuth_GetAllWhoCanReceiveSyncFailures();
             
            return users.Select(u => new SyncFailureNotificationEmail.Receiver
            {
                Culture = CultureResolver.GetCulture(u.Language, defaultLanguage),
                Email = u.Email,
                TimeZoneInfo = u.TimeZoneInfo,
                Username = u.Username
            }).ToList();
        }

        /// <summary>
        /// Only non-ad-hoc events with the exact status "Failed" send mail.
        /// </summary>
        public static bool ShouldHandle(SyncSourceSyncEndedEvent syncEndEvent)
        {
            // Check this is a sync failure type event
            // (no notifications on ad-hoc schema update)
            return !syncEndEvent.IsAdHoc &&
                   syncEndEvent.Status == "Failed";
        }

        public void Handle(IEvent theEvent)
        {
            Handle(theEvent as SyncSourceSyncEndedEvent);
        }

        public void Handle(SyncSourceSyncEndedEvent syncEndEvent)
        {
            if (!ShouldHandle(syncEndEvent)) return;
            // Skips before starting a task when SMTP is not configured.
            if (!AppContext.Master.SystemSettingsRepository.IsSMTPConfigured) return;

            // Send email to all users who have this enabled (async in task)
            AppContext.RunActionInTask((taskAppContext) =>
            {
                var language = taskAppContext.Master.SystemSettingsRepository.Default_Language;

                // Get the users
                var receivers = SyncFailureNotificationEventHandler.GetReceivers(taskAppContext.Master.Users, language);

                var smtpHelper = new SmtpSender(taskAppContext.Master.SmtpSettings);

                // Retrieve a list of failed items
                var sourceLog = taskAppContext.Master.SourceLogs.GetByID.Handle(new Master.Contexts.SourceLog.GetBySourceLogIDQuery(syncEndEvent.SourceLogID));
                // The source is taken from the source log, not from the event's SourceID.
                var source = taskAppContext.Master.Sources.GetByID(sourceLog.SourceID);
                var failedItems = taskAppContext.Master.Items.GetAllFailedForSourceLogID(sourceLog.ID);

                // The lookups above sit outside this try, so their exceptions are not caught here.
                try
                {
                    // Compile the template
                    var template = new SyncFailureNotificationEmail(syncEndEvent, source, failedItems, receivers,
                                                                    taskAppContext.ApplicationUrl,
                                                                    sendEmailAction: (emailAddress, subject, htmlBody) =>
                                                                    {
                                                                        // The final true argument sends the body as HTML.
                                                                        smtpHelper.Send(emailAddress, subject,
                                                                                        htmlBody, true);
                                                                    },
                                                                    eventNotify: taskAppContext.Events.Notify);

                    // "Send" the notification email to all users
                    template.Send();
                }
                catch (Exception ex)
                {
                    // Don't throw exception, just log it
                    taskAppContext.Master.LogErrorLogger.LogException(ex, "EXCEPTION");
                }
            });
        }
    }
}
