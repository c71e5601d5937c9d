/*
 * Renders a notification email body by running a Handlebars template over the notification's
 * template data and the full language dictionary.
 */
using HandlebarsDotNet;
using Dorlavex.MultiLingual;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.Notifications {
    public class NotificationEmail {
        public NotificationEmail(AppContext appContext, Notification notification, string template) {
            AppContext = appContext;
            Notification = notification;
            Template = template;
        }

        private AppContext AppContext { get; set; }
        private Notification Notification { get; set; }
        private string Template { get; set; }

        /// <summary>
        /// The template is compiled on every call. Data comes from ApiNotification.ContextToApi, so
        /// unsupported event types throw here. Templates reach values as Data.* and Language.*.
        /// </summary>
        public string GenerateEmailBody() {
            // Generate composed model
            var model = new {
                Data = ApiNotification.ContextToApi(AppContext, Notification).Data,
                Language = Language.AsDictionary()
            };

            return Handlebars.Compile(Template)(model);
        }
    }
}
