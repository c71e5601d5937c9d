/*
 * Carries one session row as an ECOMM_SESSIONS log with source "Ecomm". The row holds a session
 * id, the session content as text and an expiry value. The constructors fill the structure, and
 * the interface methods read it back through static fields and MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class EcommSessions : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public EcommSessions(EcommSessionsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Session and Expires are stored as given, so whatever encoding the session text uses
        /// passes through unchanged. Omitted values stay null.
        /// </summary>
        public EcommSessions(string sessionsId = null, string session = null, string expires = null)
        {
            LogStructure = new EcommSessionsStructure
            {
                SessionsId = sessionsId,
                Session = session,
                Expires = expires
            };
        }


        public static TypeEnum LogType = TypeEnum.ECOMM_SESSIONS;
        public static string Source = "Ecomm";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class EcommSessionsStructure : ILogStructure
        {
            public string SessionsId { get; set; }
            public string Session { get; set; }
            public string Expires { get; set; }
        }
    }
}
