/*
 * Wraps one cost-history row as an INoOrganisationEventLog: a fixed type tag, a source label and a
 * structure of eight text fields. Either constructor sets the get-only LogStructure once.
 * PayloadToString then passes that structure to MetricsLogger, so the payload reflects whatever
 * the structure holds at call time.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class AWSCostHistory : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        /// <summary>
        /// Static and shared by every instance, so reassigning it changes what GetLogType reports
        /// for all of them, including ones already built.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.AWS_COST_HISTORY;
        public static string Source = "CloudHealth";

        /// <summary>
        /// Stores the caller's object itself, not a copy, so later edits to it reach the payload. A
        /// bare null literal binds to this overload rather than the optional-argument one and
        /// leaves LogStructure null.
        /// </summary>
        public AWSCostHistory(AWSCostHistoryStructure properties)
        {
            LogStructure = properties;
        }

        public class AWSCostHistoryStructure : ILogStructure
        {
            public string ServiceItemLabel { get; set; }
            public string ServiceItemName { get; set; }
            public string AccountName { get; set; }
            public string SubAccountName { get; set; }
            public string SubAccountGL { get; set; }
            public string Month { get; set; }
            public string Cost { get; set; }
            public string IsDirect { get; set; }

            public AWSCostHistoryStructure()
            {
            }
        }

        public AWSCostHistory(string serviceItemLabel = null, string serviceItemName = null, string accountName = null, string subAccountName = null, string subAccountGL = null, string month = null, string cost = null, string isDirect = null)
        {
            LogStructure = new AWSCostHistoryStructure()
            {
                ServiceItemLabel = serviceItemLabel,
                ServiceItemName = serviceItemName,
                AccountName = accountName,
                SubAccountName = subAccountName,
                SubAccountGL = subAccountGL,
                Month = month,
                Cost = cost,
                IsDirect = isDirect,
            };
        }

        public ILogStructure LogStructure { get; }


        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
