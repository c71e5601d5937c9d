/*
 * Carries a nominal series code and description as a log entry with no organisation. Both strings
 * sit in a nested structure that PayloadToString passes to MetricsLogger. The type and source come
 * from static fields that every instance shares.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Code
    /// - Description
    /// </summary>
    public class GPNominalSeries : INoOrganisationEventLog {
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_SERIES;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        public class GPNominalSeriesStructure:ILogStructure {
            public string Code { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// The structure is kept by reference, without a copy.
        /// </summary>
        public GPNominalSeries(GPNominalSeriesStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// For example, new GPNominalSeries(description: "Sales") leaves Code null and sets only
        /// Description.
        /// </summary>
        public GPNominalSeries(string code = default(string), string description = default(string)) { 
            
            LogStructure = new GPNominalSeriesStructure() { Code = code, Description = description };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
