/*
 * Sends CRM emails as Hangfire jobs: daily agenda emails and emails for single notifications.
 * Schedule queues one EnqueueOrganisation job per organisation, which queues ProcessAgendaEmail;
 * that job reads the due users as "dorlavex" and then sends each agenda under the user's own
 * session, moving CRMAgendaNextRun forward only after a successful send. EnqueueNotificationEmail
 * queues ProcessNotificationEmail, which checks SMTP and the user's settings as "dorlavex", then
 * sends as the user and records the outcome on the user notification. SendMail is the shared
 * sender and returns false when sending fails.
 */
using Dorlavex.Models;
using Dorlavex.Models.CRMEmail;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Notifications;
using Autofac;
using Hangfire;
using Dorlavex.Content.email;
using Dorlavex.MultiLingual.LanguageResources;
using Shared;
using Shared.App;
using Shared.App.Session;
using Shared.DateTimeProvider;
using Shared.Email;
using Shared.Helpers;
using Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using User = Dorlavex.Master.Models.User;
using Notification = Dorlavex.Master.Models.Notification;

namespace Dorlavex.Hangfire
{
    public class CRMEmail : Base, ICRMEmail
    {
        /// <summary>
        /// Passed as the component to each log call in this class.
        /// </summary>
        private const string LOG_COMPONENT = "CRM_EMAIL";

        /// <summary>
        /// The instance members run as Hangfire jobs; JobHelper is used only by Schedule, and
        /// ExplicitSessionScopeFactory only by ProcessNotificationEmail.
        /// </summary>
        public CRMEmail(IJobHelper jobHelper, IExplicitSessionScopeFactory explicitSessionScopeFactory)
        {
            JobHelper = jobHelper;
            ExplicitSessionScopeFactory = explicitSessionScopeFactory;
        }

        private IJobHelper JobHelper { get; }
        private IExplicitSessionScopeFactory ExplicitSessionScopeFactory { get; }

        public static void SendAgendaEmail(AppContext appContext, User user, string subdomain)
        {
            try
            {
                // Checked again here, so a direct call for a locked organisation also sends
                // nothing.
                if (Cloudy.IsLockedCloudOrg(subdomain))
                    return;

                var success = false;
                // Subject and body are built in the user's language; the scope ends before the
                // next run is stored.
                using (CultureContext.ForLanguage(user))
                {
                    success = SendMail(appContext, user, string.Format(Language.DorlavexCRM_, Language.MyAgenda), new AgendaEmail(user, appContext).GenerateAgendaBody());
                }

                // On failure CRMAgendaNextRun keeps its past value, so the user still matches the
                // due filter and is tried again on the next ProcessAgendaEmail run.
                if (success)
                {
                    // A daily schedule in the user's timezone at their chosen agenda time, so the
                    // next run is the next occurrence of that time.
                    var nextRun = new ScheduleHelper(StandardDateTimeProvider.INSTANCE).CalculateNextRun(new Schedule {
                        Frequency = "Daily",
                        Timezone = user.Timezone,
                        Time = user.CRMEmailMyAgenda
                    });
                    appContext.Master.Users.UpdateCRMAgendaNextRun(user.ID, nextRun);
                }
            }
            catch (Exception exception)
            {
                LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain));
            }
        }

        public void EnqueueNotificationEmail(string subdomain, int notificationID, int userID)
        {
            // Only the three arguments are stored with the job; settings, user and notification
            // are read when the job runs.
            BackgroundJob.Enqueue<CRMEmail>(crmEmail => crmEmail.ProcessNotificationEmail(subdomain, notificationID, userID));
        }

        public void EnqueueOrganisation(string subdomain)
        {
            BackgroundJob.Enqueue<CRMEmail>(crmEmail => crmEmail.ProcessAgendaEmail(subdomain));
        }

        public void ProcessAgendaEmail(string subdomain = null)
        {
            try
            {
                if (Cloudy.IsLockedCloudOrg(subdomain))
                    return;

                // Filled with the users who are due. For example, with CRMAgendaNextRun at 08:00
                // UTC, a run at 08:05 includes the user and a run at 07:55 does not. A null agenda
                // time or next run excludes the user.
                IList<User> users;

                // The first context runs as "dorlavex" to read all users. It is disposed before
                // any mail is sent.
                using (var appContext = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                {
                    // Without SMTP, no user is read and no next run moves.
                    if (!appContext.Master.SystemSettingsRepository.IsSMTPConfigured)
                        return;

                    // Gets users who have CRM enabled and have CRM emails set to be sent for this time
                    users = appContext.Master.Users.WithoutAuth_GetAll().Where(u => u.CRMLicence && u.CRMEmailMyAgenda != null && u.CRMAgendaNextRun != null && u.CRMAgendaNextRun <= DateTime.UtcNow).ToList();
                }

                // Each user gets a context under their own username. SendAgendaEmail catches its
                // own errors, so one failed send does not stop the loop.
                foreach (var user in users)
                {
                    using (var appContext = new AppContext(CurrentSession.CreateExplicit(user.Username, subdomain, new IsCloudy()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                        SendAgendaEmail(appContext, user, subdomain);
                }
            }
            catch (Exception exception)
            {
                LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain));
            }
        }

        public void ProcessNotificationEmail(string subdomain, int notificationID, int userID)
        {
            try
            {
                // Declared outside the setup scope because they are still used after that scope is
                // disposed.
                User user;
                Notification notification;
                // The setup scope runs as "dorlavex" to read settings, the user and the
                // notification.
                using (var scopedJobContainer = ExplicitSessionScopeFactory.CreateNewScope(subdomain, "dorlavex"))
                using (var appContext = new AppContext(CurrentSession.CreateExplicit("dorlavex", subdomain, scopedJobContainer.Resolve<IIsCloudy>()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                {
                    var systemSetting = scopedJobContainer.Resolve<Dorlavex.Master.Repositories.ISystemSettingRepository>();

                    if (!systemSetting.IsSMTPConfigured)
                        return;

                    user = appContext.Master.Users.WithoutAuth_GetByID(userID);

                    // no need to send out notifications if the user doesn't have a CRMLicence or EmailNotifications is set to false
                    if (!user.CRMLicence || !user.CRMEmailNotifications)
                        return;

                    notification = appContext.Master.Notifications.GetByID(notificationID);
                }

                // The second scope runs as the recipient, so the body is built and the user
                // notification is updated under that user's session.
                using (var scopedJobContainer = ExplicitSessionScopeFactory.CreateNewScope(subdomain, user.Username))
                using (var appContext = new AppContext(CurrentSession.CreateExplicit(user.Username, subdomain, scopedJobContainer.Resolve<IIsCloudy>()), connectionStringProvider: null, organisation: null, masterEntities: null, syncEntities: null))
                    SendNotificationEmail(appContext, scopedJobContainer.Resolve<Dorlavex.Master.Contexts.IUserNotificationContext>(), user, notification, appContext.Organisation);
            }
            catch (Exception exception)
            {
                LogException(exception, LOG_COMPONENT, GetMasterConnectionString(subdomain));
            }
        }

        public void Schedule()
        {
            try
            {
                // Queues one EnqueueOrganisation job per organisation, and that job queues
                // ProcessAgendaEmail, so the agenda work runs two jobs after this one.
                foreach (var org in JobHelper.GetHangfireOrganisations(true, true, true))
                {
                    BackgroundJob.Enqueue<CRMEmail>(crmEmail => crmEmail.EnqueueOrganisation(org.Subdomain));
                }
            }
            catch (Exception exception)
            {
                // Logged through Cloudy with no organisation, because this failure is not tied to
                // a single subdomain.
                Cloudy.LogException(exception, null, LOG_COMPONENT, "Error scheduling CRM emails.");
            }
        }

        public void SendNotificationEmail(AppContext appContext, Dorlavex.Master.Contexts.IUserNotificationContext userNotificationContext, User user, Notification notification, Dorlavex.Identity.IOrganisation organisation)
        {
            try
            {
                var success = false;
                using (CultureContext.ForLanguage(user))
                {
                    success = SendMail(appContext, user, string.Format(Language.DorlavexCRM_, NotificationUtilities.EntityTypeToEmailSubjectLanguageEntry(notification.EventType)), new NotificationEmail(appContext, notification, EmailTemplates.CRMNotification).GenerateEmailBody());
                }

                // The outcome is written in both cases: HasSent becomes false when SendMail
                // reported a failure.
                var userNotification = userNotificationContext.GetByID(user.ID, notification.ID);

                userNotification.HasSent = success;
                userNotificationContext.Update(userNotification);

            }
            catch (Exception exception)
            {
                LogException(exception, LOG_COMPONENT, organisation.MasterConnectionString);
            }
        }

        private static bool SendMail(AppContext appContext, User user, string subject, string body)
        {
            // Settings and message are built outside the try, so errors there reach the caller's
            // catch and are logged. Errors during Send only produce a false result.
            var settings = new CRMSmtpSettings(appContext.Master);
            var message = new SmtpMessageFactory(settings).CreateMessage(user.Email, subject, body, true);
            try
            {
                var sender = new SmtpSender(settings);
                sender.Send(message);
            }
            catch (Exception)
            {
                // Nothing is logged here; callers learn of the failure only through the return
                // value.
                return false;
            }
            return true;
        }
    }
}
