/*
 * Carries one nominal account row as a log entry with no organisation. Its nine string fields sit
 * in a nested structure that is set once by a constructor and handed to MetricsLogger by
 * PayloadToString. The type and source values are static and shared by every instance.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - AccountCode
    /// - Description
    /// - PostingType
    /// - Segment1
    /// - Segment2
    /// - Segment3
    /// - Active
    /// - Segment4
    /// - Segment5
    /// </summary>
    public class GPNominalAccountWork : INoOrganisationEventLog {
        /// <summary>
        /// This is a shared static field, so any assignment to it changes the type that every
        /// instance reports.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_ACCOUNT_WORK;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// There are nine string properties, each null until set, and no conversion or check is
        /// applied. An Active value of "1" and one of "true" are stored as they arrive.
        /// </summary>
        public class GPNominalAccountWorkStructure:ILogStructure {
            public string AccountCode { get; set; }
            public string Description { get; set; }
            public string PostingType { get; set; }
            public string Segment1 { get; set; }
            public string Segment2 { get; set; }
            public string Segment3 { get; set; }
            public string Active { get; set; }
            public string Segment4 { get; set; }
            public string Segment5 { get; set; }
        }

        /// <summary>
        /// Stores the given structure as is, without a copy, so the caller and this entry share one
        /// object.
        /// </summary>
        public GPNominalAccountWork(GPNominalAccountWorkStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// Positional arguments fill the fields in the order of the parameter list, and all are
        /// strings, so a swapped pair such as segment1 and segment2 still compiles. For example,
        /// new GPNominalAccountWork("4000", "Sales") sets AccountCode and Description and leaves
        /// seven fields null.
        /// </summary>
        public GPNominalAccountWork(string accountCode = default(string), string description = default(string), string postingType = default(string), string segment1 = default(string), string segment2 = default(string), string segment3 = default(string), string active = default(string), string segment4 = default(string), string segment5 = default(string)) { 
            
            LogStructure = new GPNominalAccountWorkStructure() { AccountCode = accountCode, Description = description, PostingType = postingType, Segment1 = segment1, Segment2 = segment2, Segment3 = segment3, Active = active, Segment4 = segment4, Segment5 = segment5 };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
