/*
 * Records one user setting as a USER_SETTINGS log entry tied to an organisation. The entry holds
 * the setting's name and value along with the user type, device, operating system, browser and
 * subdomain. No source label is declared, and PayloadToString forwards the stored structure to
 * MetricsLogger.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class UserSettings : IOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.USER_SETTINGS;
        public TypeEnum GetLogType() => LogType;

        public UserSettings(UserSettingsStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// All seven values are optional strings. UserSettingValue is stored as text whatever kind
        /// of setting it holds, and omitted values stay null.
        /// </summary>
        public UserSettings(
            string userSettingName = null, 
            string userSettingValue = null, 
            string userType = null, 
            string device = null, 
            string os = null, 
            string browser = null, 
            string subdomain = null)
        {
            LogStructure = new UserSettingsStructure()
            {
                UserSettingName = userSettingName,
                UserSettingValue = userSettingValue,
                UserType = userType,
                Device = device,
                Os = os,
                Browser = browser,
                Subdomain = subdomain
            };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        /// <summary>
        /// Public setters let a caller fill this ahead of time and pass it to the structure-taking
        /// constructor.
        /// </summary>
        public class UserSettingsStructure : ILogStructure
        {
            public string UserSettingName { get; set; }
            public string UserSettingValue { get; set; }
            public string UserType { get; set; }
            public string Device { get; set; }
            public string Os { get; set; }
            public string Browser { get; set; }
            public string Subdomain { get; set; }
        }
    }
}
