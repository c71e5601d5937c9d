/*
 * Carries one closed-period row as a log entry with no organisation. Sixteen string fields are
 * held in a nested structure that is filled by either constructor. PayloadToString passes that
 * structure to MetricsLogger. The type and source come from static fields shared by every
 * instance. Flags, dates and row ids all stay as text.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Closed
    /// - Series
    /// - Odesctn
    /// - Forigin
    /// - Periodid
    /// - PeriodDate
    /// - Pername
    /// - Pseries1
    /// - Pseries2
    /// - Pseries3
    /// - Pseries4
    /// - Pseries5
    /// - Pseries6
    /// - Year1
    /// - PerdenDate
    /// - DexRowId
    /// </summary>
    public class GPNominalClosedPeriods : INoOrganisationEventLog {
        /// <summary>
        /// A static field, read anew by GetLogType on each call and shared by every instance.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_NOMINAL_CLOSED_PERIODS;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// The properties are kept under their names as they stand. Closed, Year1 and DexRowId are
        /// strings like the rest, so a value such as "1" or "0" is neither parsed nor checked.
        /// </summary>
        public class GPNominalClosedPeriodsStructure:ILogStructure {
            public string Closed { get; set; }
            public string Series { get; set; }
            public string Odesctn { get; set; }
            public string Forigin { get; set; }
            public string Periodid { get; set; }
            public string PeriodDate { get; set; }
            public string Pername { get; set; }
            public string Pseries1 { get; set; }
            public string Pseries2 { get; set; }
            public string Pseries3 { get; set; }
            public string Pseries4 { get; set; }
            public string Pseries5 { get; set; }
            public string Pseries6 { get; set; }
            public string Year1 { get; set; }
            public string PerdenDate { get; set; }
            public string DexRowId { get; set; }
        }

        /// <summary>
        /// The given structure is stored without copying, so later edits to it are reflected in
        /// later payloads.
        /// </summary>
        public GPNominalClosedPeriods(GPNominalClosedPeriodsStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// The parameters bind in declaration order. Pseries1 through pseries6 share a type, so a
        /// shifted positional argument still compiles. For example, (closed: "1", periodid: "3")
        /// fills two fields and leaves 14 null.
        /// </summary>
        public GPNominalClosedPeriods(string closed = default(string), string series = default(string), string odesctn = default(string), string forigin = default(string), string periodid = default(string), string periodDate = default(string), string pername = default(string), string pseries1 = default(string), string pseries2 = default(string), string pseries3 = default(string), string pseries4 = default(string), string pseries5 = default(string), string pseries6 = default(string), string year1 = default(string), string perdenDate = default(string), string dexRowId = default(string)) { 
            
            LogStructure = new GPNominalClosedPeriodsStructure() { Closed = closed, Series = series, Odesctn = odesctn, Forigin = forigin, Periodid = periodid, PeriodDate = periodDate, Pername = pername, Pseries1 = pseries1, Pseries2 = pseries2, Pseries3 = pseries3, Pseries4 = pseries4, Pseries5 = pseries5, Pseries6 = pseries6, Year1 = year1, PerdenDate = perdenDate, DexRowId = dexRowId };
        }

        /// <summary>
        /// This property is set once per instance. It is typed as the interface, so reading a field
        /// needs a cast to GPNominalClosedPeriodsStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
