/*
 * Records that a visualise dialog was opened, as a VISUALISE_DIALOG_OPENED log entry tied to an
 * organisation. The entry holds the browser, device, operating system, subdomain, user and two
 * opening times. Either constructor fills the read-only LogStructure once, and PayloadToString
 * forwards it to MetricsLogger.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class VisualiseDialogOpened : IOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.VISUALISE_DIALOG_OPENED;
        public TypeEnum GetLogType() => LogType;

        public VisualiseDialogOpened(VisualiseDialogOpenedStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// Timeopened and Localtimeopened are both taken as strings. Nothing here checks their
        /// format or that they agree, so the payload carries them exactly as passed.
        /// </summary>
        public VisualiseDialogOpened(
            string browser = null, 
            string device = null, 
            string os = null, 
            string subdomain = null, 
            string timeopened = null, 
            string localtimeopened = null, 
            string userid = null,
            string username = null)
        {
            LogStructure = new VisualiseDialogOpenedStructure()
            {
                Browser = browser,
                Device = device,
                Os = os,
                Subdomain = subdomain,
                Timeopened = timeopened,
                Localtimeopened = localtimeopened,
                Userid = userid,
                Username = username
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        /// <summary>
        /// Property names keep the spellings Timeopened, Localtimeopened and Userid, unlike UserId
        /// in UserLogStructure.
        /// </summary>
        public class VisualiseDialogOpenedStructure : ILogStructure
        {
            public string Browser { get; set; }
            public string Device { get; set; }
            public string Os { get; set; }
            public string Subdomain { get; set; }
            public string Timeopened { get; set; }
            public string Localtimeopened { get; set; }
            public string Userid { get; set; }
            public string Username { get; set; }
        }
    }
}
