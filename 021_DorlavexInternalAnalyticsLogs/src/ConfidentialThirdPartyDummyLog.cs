/*
 * Builds a log entry with two free-form string properties held in a nested structure, set through
 * either constructor and passed to MetricsLogger.PayloadToString; type and source come from shared
 * statics.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class ConfidentialThirdPartyDummyLog : INoOrganisationEventLog
    {
        public static TypeEnum LogType = TypeEnum.CONFIDENTIAL_THIRDPARTY_DUMMY_LOG;
        /// <summary>
        /// Static and assignable like LogType; GetSource reads it on each call.
        /// </summary>
        public static string Source = "BlahBlah";
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public string GetSource()
        {
            return Source;
        }
        //Standard Logging Structure
        public class ConfidentialThirdPartyDummyLogStructure : ILogStructure
        {
            public string Property1 { get; set; }
            public string Property2 { get; set; }
        }
        /// <summary>
        /// Keeps the passed object by reference; a null argument leaves LogStructure null.
        /// </summary>
        public ConfidentialThirdPartyDummyLog(ConfidentialThirdPartyDummyLogStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Both parameters default to null, so new ConfidentialThirdPartyDummyLog(property2: "b")
        /// leaves Property1 null.
        /// </summary>
        public ConfidentialThirdPartyDummyLog(string property1 = default(string), string property2 = default(string))
        {
            this.LogStructure = new ConfidentialThirdPartyDummyLogStructure()
            {
                Property1 = property1,
                Property2 = property2
            };
        }

        //Enable standard log structure
        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
