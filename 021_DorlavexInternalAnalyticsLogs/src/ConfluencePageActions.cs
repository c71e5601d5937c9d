/*
 * Logs a single page action, recording who acted, on which page and in which space, with every
 * value stored as a string in a nested structure. Either constructor sets the fixed LogStructure,
 * and PayloadToString hands it to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    public class ConfluencePageActions : INoOrganisationEventLog
    {
        /// <summary>
        /// Static and not readonly, so an assignment changes GetLogType for every instance.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.CONFLUENCE_PAGE_ACTIONS;
        public static string Source = "Confluence";
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public string GetSource()
        {
            return Source;
        }
        //Standard Logging Structure
        public class ConfluencePageActionsStructure : ILogStructure
        {
            public string ActionType { get; set; }
            /// <summary>
            /// ActionTime is text with no parsing or format check.
            /// </summary>
            public string ActionTime { get; set; }
            /// <summary>
            /// UserKey and UserName are both stored, and nothing checks that they refer to the same
            /// user.
            /// </summary>
            public string UserKey { get; set; }
            public string UserName { get; set; }
            public string PageId { get; set; }
            public string PageName { get; set; }
            public string SpaceKey { get; set; }
        }
        /// <summary>
        /// Keeps the given structure by reference; a null argument leaves LogStructure null.
        /// </summary>
        public ConfluencePageActions(ConfluencePageActionsStructure properties)
        {
            this.LogStructure = properties;
        }
        /// <summary>
        /// Each parameter defaults to null, so new ConfluencePageActions(actionType: "view",
        /// pageId: "12") sets only those two properties.
        /// </summary>
        public ConfluencePageActions(string actionType = default(string), string actionTime = default(string), string userKey = default(string), string userName = default(string), string pageId = default(string), string pageName = default(string), string spaceKey = default(string))
        {
            this.LogStructure = new ConfluencePageActionsStructure()
            {
                ActionType = actionType,
                ActionTime = actionTime,
                UserKey = userKey,
                UserName = userName,
                PageId = pageId,
                PageName = pageName,
                SpaceKey = spaceKey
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
