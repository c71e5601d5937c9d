/*
 * Reacts to a build failure by emailing every user that the user context returns as a
 * build-failure recipient. Handle first filters down to scheduled builds and returns when SMTP is
 * not configured. It then runs the rest in RunActionInTask with the context that call supplies: it
 * resolves recipients and their cultures, builds a BuildFailureNotificationEmail wired to an
 * SmtpSender, and calls Send. Errors in setting up or sending are logged, while per-recipient
 * errors are caught inside Send itself.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Events;
using Dorlavex.Master.Constants;
using Shared.Email;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Shared;
using Shared.EventBus;
using Shared.Helpers;

namespace Dorlavex.EventHandlers
{
    public class BuildFailureNotificationEventHandler : IEventHandler
    {
        public BuildFailureNotificationEventHandler(AppContext appContext)
        {
            _appContext = appContext;
        }

        private AppContext _appContext { get; set; }

        /// <summary>
        /// Only build requests whose type reports IsScheduled lead to a notification.
        /// </summary>
        public static bool ShouldHandle(BuildFailureEvent buildEvent)
        {
            if (!buildEvent.BuildRequestType.IsScheduled())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each user's culture comes from CultureResolver using the user's language, with
        /// defaultLanguage passed in for the lookup.
        /// </summary>
        public List<BuildFailureNotificationEmail.Receiver> GetReceivers(UserContext userContext, string defaultLanguage)
        {
            return userContext
                .WithoutAuth_GetAllWhoCanReceiveBuildFailures()
                .Select(u => new BuildFailureNotificationEmail.Receiver
                {
                    Culture = CultureResolver.GetCulture(u.Language, defaultLanguage),
                    Email = u.Email,
                    TimeZoneInfo = u.TimeZoneInfo,
                    Username = u.Username
                }).ToList();
        }

        public void Handle(IEvent theEvent)
        {
            // The 'as' cast hands the typed overload a null for any other event type.
            Handle(theEvent as BuildFailureEvent);
        }

        public void Handle(BuildFailureEvent buildEvent)
        {
            if (!ShouldHandle(buildEvent))
            {
                return;
            }

            if (!_appContext.Master.SystemSettingsRepository.IsSMTPConfigured)
            {
                return;
            }

            // The body uses the appContext passed into the lambda, not the _appContext field.
            _appContext.RunActionInTask(appContext =>
            {
                var smtpHelper = new SmtpSender(appContext.Master.SmtpSettings);
                var defaultLanguage = appContext.Master.SystemSettingsRepository.Default_Language;
                // Recipients are resolved outside the try block below, so an exception here is not
                // caught by its catch.
                var receivers = GetReceivers(appContext.Master.Users, defaultLanguage);

                try
                {
                    var notification = new BuildFailureNotificationEmail();
                    // Trim('/') strips a trailing slash, so the paths that GenerateData appends
                    // start with exactly one slash. EventNotify is not set on this instance, so
                    // per-receiver errors caught inside Send are not reported onward.
                    notification.ApplicationUrl = appContext.ApplicationUrl.Trim('/');
                    notification.DatabaseBuildEvent = buildEvent;
                    notification.Receivers = receivers;
                    // Adapts the three-argument send action to SmtpSender, always sending the body
                    // as HTML.
                    notification.SendEmailAction = (emailAddress, subject, htmlBody) => smtpHelper.Send(emailAddress, subject, htmlBody, isHTML: true);
                    notification.Send();
                }
                catch (System.Exception exception)
                {
                    appContext.Master.LogErrorLogger.LogException(exception);
                }
            });
        }
    }
}
