/*
 * Carries one product class row with its two higher levels as a log entry with no organisation.
 * The six strings sit in a nested structure that PayloadToString hands to MetricsLogger. The type
 * and source are shared static fields.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Code
    /// - Name
    /// - CodeLvlOne
    /// - DescriptionLvlOne
    /// - CodeLvlTwo
    /// - DescriptionLvlTwo
    /// </summary>
    public class GPProductClass : INoOrganisationEventLog {
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_PRODUCT_CLASS;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// Nothing links CodeLvlOne or CodeLvlTwo to Code, so each level is stored exactly as the
        /// caller gives it.
        /// </summary>
        public class GPProductClassStructure:ILogStructure {
            public string Code { get; set; }
            public string Name { get; set; }
            public string CodeLvlOne { get; set; }
            public string DescriptionLvlOne { get; set; }
            public string CodeLvlTwo { get; set; }
            public string DescriptionLvlTwo { get; set; }
        }

        /// <summary>
        /// The structure is kept by reference, without a copy.
        /// </summary>
        public GPProductClass(GPProductClassStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// The parameters bind by position in pairs of code and description. For example, ("C1",
        /// "Name", "L1") sets Code, Name and CodeLvlOne and leaves three fields null.
        /// </summary>
        public GPProductClass(string code = default(string), string name = default(string), string codeLvlOne = default(string), string descriptionLvlOne = default(string), string codeLvlTwo = default(string), string descriptionLvlTwo = default(string)) { 
            
            LogStructure = new GPProductClassStructure() { Code = code, Name = name, CodeLvlOne = codeLvlOne, DescriptionLvlOne = descriptionLvlOne, CodeLvlTwo = codeLvlTwo, DescriptionLvlTwo = descriptionLvlTwo };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
