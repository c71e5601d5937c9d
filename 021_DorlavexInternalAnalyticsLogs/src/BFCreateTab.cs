/*
 * Captures the creation of a tab as an analytics event: user, tab and worksheet ids, name and tab
 * type, held as strings in BFCreateTabStructure and turned into JSON by
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class BFCreateTab : IOrganisationEventLog
    {
        public static TypeEnum LogType;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        /// <summary>
        /// Stores the given structure by reference, so later changes to it appear in the payload.
        /// </summary>
        public BFCreateTab(BFCreateTabStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// All arguments default to null, so callers pass only some by name and the rest stay null.
        /// </summary>
        public BFCreateTab(string userId = null, string tabId = null, string worksheetId = null, string name = null, string tabType = null)
        {
            LogStructure = new BFCreateTabStructure
            {
                UserId = userId,
                TabId = tabId,
                WorksheetId = worksheetId,
                Name = name,
                TabType = tabType
            };
        }

        public ILogStructure LogStructure { get; }

        public class BFCreateTabStructure : ILogStructure
        {
            public string UserId { get; set; }

            public string TabId { get; set; }

            public string WorksheetId { get; set; }

            public string Name { get; set; }

            public string TabType { get; set; }
        }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
