/*
 * Describes one user account as a USER log entry tied to an organisation. It holds identity,
 * contact, profile, licence, notification and account-status values, all as strings. It implements
 * IOrganisationEventLog and declares no source label or GetSource. A caller builds it from a
 * UserLogStructure or from up to twenty-four named strings, and PayloadToString forwards the
 * stored structure to MetricsLogger.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class UserLog : IOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.USER;
        public TypeEnum GetLogType() => LogType;

        /// <summary>
        /// Keeps the caller's structure by reference, so setting its properties later alters what
        /// PayloadToString sees, and a null argument leaves LogStructure null.
        /// </summary>
        public UserLog(UserLogStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// With twenty-four string parameters in a row, named arguments are the practical way to
        /// call this. A positional call that shifts one value would still compile and put it under
        /// the wrong property.
        /// </summary>
        public UserLog(
            string userId = null, 
            string name = null, 
            string username = null, 
            string email = null,
            string mobile = null, 
            string phone = null, 
            string profileId = null, 
            string profileName = null,
            string group = null, 
            string team = null, 
            string territory = null, 
            string language = null,
            string dorlavexLicence = null, 
            string crmLicence = null, 
            string rebatesLicence = null, 
            string timezone = null,
            string timezoneInfo = null, 
            string notifyBuildFailures = null,
            string notifySyncFailures = null, 
            string lastLogin = null, 
            string isAdministrator = null,
            string isLDAPAuthenticated = null, 
            string isLocked = null,
            string isDeleted = null)
        {
            // Each parameter maps to the property of the same name. Omitted ones stay null: in new
            // UserLog(userId: id), every property but UserId is null.
            LogStructure = new UserLogStructure()
            {
                UserId = userId,
                Name = name,
                Username = username,
                Email = email,
                Mobile = mobile,
                Phone = phone,
                ProfileId = profileId,
                ProfileName = profileName,
                Group = group,
                Team = team,
                Territory = territory,
                Language = language,
                DorlavexLicence = dorlavexLicence,
                CrmLicence = crmLicence,
                RebatesLicence = rebatesLicence,
                Timezone = timezone,
                TimezoneInfo = timezoneInfo,
                NotifyBuildFailures = notifyBuildFailures,
                NotifySyncFailures = notifySyncFailures,
                LastLogin = lastLogin,
                IsAdministrator = isAdministrator,
                IsLDAPAuthenticated = isLDAPAuthenticated,
                IsLocked = isLocked,
                IsDeleted = isDeleted
            };
        }

        /// <summary>
        /// Set only by the constructors and exposed as ILogStructure, so reading a field back needs
        /// a cast to UserLogStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);

        /// <summary>
        /// The IsAdministrator, IsLocked and IsDeleted flags and the LastLogin time are strings.
        /// Whatever text the caller passes, including null or empty, is kept without conversion.
        /// </summary>
        public class UserLogStructure : ILogStructure
        {
            public string UserId { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string Email { get; set; }
            public string Mobile { get; set; }
            public string Phone { get; set; }
            public string ProfileId { get; set; }
            public string ProfileName { get; set; }
            public string Group { get; set; }
            public string Team { get; set; }
            public string Territory { get; set; }
            public string Language { get; set; }
            public string DorlavexLicence { get; set; }
            public string CrmLicence { get; set; }
            public string RebatesLicence { get; set; }
            public string Timezone { get; set; }
            public string TimezoneInfo { get; set; }
            public string NotifyBuildFailures { get; set; }
            public string NotifySyncFailures { get; set; }
            public string LastLogin { get; set; }
            public string IsAdministrator { get; set; }
            public string IsLDAPAuthenticated { get; set; }
            public string IsLocked { get; set; }
            public string IsDeleted { get; set; }
        }
    }
}
