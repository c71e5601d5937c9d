/*
 * Carries one nominal account row plus a Division value as a log entry with no organisation.
 * Either constructor stores a nested structure of ten strings, and PayloadToString hands that
 * structure to MetricsLogger. GetLogType and GetSource return static fields shared by every
 * instance.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Division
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
    public class GPNominalAccountWorkDivision : INoOrganisationEventLog {
        /// <summary>
        /// This is a static field that GetLogType reads on each call, so every instance of this
        /// class reports the same type.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_ACCOUNT_WORK_DIVISION;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// The ten string properties repeat the plain account row with Division in front. Each one
        /// is null until assigned and is stored exactly as given.
        /// </summary>
        public class GPNominalAccountWorkDivisionStructure:ILogStructure {
            public string Division { get; set; }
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
        /// The structure is kept by reference, so changes made to it after construction appear in
        /// later payloads.
        /// </summary>
        public GPNominalAccountWorkDivision(GPNominalAccountWorkDivisionStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// Division comes first here, so a positional call written for the plain account row would
        /// put its account code into Division. For example, ("D1", "4000") gives Division "D1" and
        /// AccountCode "4000".
        /// </summary>
        public GPNominalAccountWorkDivision(string division = default(string), string accountCode = default(string), string description = default(string), string postingType = default(string), string segment1 = default(string), string segment2 = default(string), string segment3 = default(string), string active = default(string), string segment4 = default(string), string segment5 = default(string)) { 
            
            LogStructure = new GPNominalAccountWorkDivisionStructure() { Division = division, AccountCode = accountCode, Description = description, PostingType = postingType, Segment1 = segment1, Segment2 = segment2, Segment3 = segment3, Active = active, Segment4 = segment4, Segment5 = segment5 };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
