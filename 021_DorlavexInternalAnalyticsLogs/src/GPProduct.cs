/*
 * Carries one product row as a log entry with no organisation: a code, a description, class fields
 * and ForwardBilling. These are held in a nested structure that PayloadToString gives to
 * MetricsLogger. The type and source come from static fields shared by every instance.
 */
namespace Dorlavex.InternalAnalytics.Logs {
    /// <summary>
    /// Names are:
    /// - Code
    /// - Description
    /// - ProductClass
    /// - ProductClassLvlOne
    /// - ProductClassLvlTwo
    /// - ForwardBilling
    /// </summary>
    public class GPProduct : INoOrganisationEventLog {
        public static TypeEnum LogType = TypeEnum.GREATPLAINS_PRODUCT;

        public static string Source = "Great Plains";

        public TypeEnum GetLogType() {
            return LogType;
        }

        public string GetSource() {
            return Source;
        }

        /// <summary>
        /// The six string properties are null until set. ForwardBilling is text, so values like "1"
        /// or "Y" are stored without interpretation.
        /// </summary>
        public class GPProductStructure:ILogStructure {
            public string Code { get; set; }
            public string Description { get; set; }
            public string ProductClass { get; set; }
            public string ProductClassLvlOne { get; set; }
            public string ProductClassLvlTwo { get; set; }
            public string ForwardBilling { get; set; }
        }

        /// <summary>
        /// Keeps the structure reference as is, without a copy.
        /// </summary>
        public GPProduct(GPProductStructure properties) {
            LogStructure = properties;
        }

        /// <summary>
        /// For example, new GPProduct("P1", "Widget") sets Code and Description and leaves the four
        /// class and billing fields null.
        /// </summary>
        public GPProduct(string code = default(string), string description = default(string), string productClass = default(string), string productClassLvlOne = default(string), string productClassLvlTwo = default(string), string forwardBilling = default(string)) { 
            
            LogStructure = new GPProductStructure() { Code = code, Description = description, ProductClass = productClass, ProductClassLvlOne = productClassLvlOne, ProductClassLvlTwo = productClassLvlTwo, ForwardBilling = forwardBilling };
        }

        public ILogStructure LogStructure { get; }

        public string PayloadToString () {
            return MetricsLogger.PayloadToString(LogStructure);
        } 
        
    }
    
}
