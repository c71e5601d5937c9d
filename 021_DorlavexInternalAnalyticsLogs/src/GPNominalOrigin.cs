/*
 * Carries a nominal origin code and name pair as a log entry with no organisation. The pair sits
 * in a nested structure that PayloadToString hands to MetricsLogger. The type and source are
 * shared static fields.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Code
    /// - Name
    /// </summary>
    public class GPNominalOrigin : INoOrganisationEventLog {
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_ORIGIN;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        public class GPNominalOriginStructure:ILogStructure {
            public string Code { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Stores the given structure reference as is.
        /// </summary>
        public GPNominalOrigin(GPNominalOriginStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// Both parameters are optional, so new GPNominalOrigin() creates an entry whose Code and
        /// Name are both null.
        /// </summary>
        public GPNominalOrigin(string code = default(string), string name = default(string)) { 
            
            LogStructure = new GPNominalOriginStructure() { Code = code, Name = name };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
