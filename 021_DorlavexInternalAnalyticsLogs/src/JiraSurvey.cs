/*
 * Wraps one Jira survey record as a log record. A nested structure holds six text fields, the
 * constructors fill it, and PayloadToString passes it to MetricsLogger.PayloadToString. The type
 * and source come from static fields, so every instance reports JIRA_SURVEY and "Jira".
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class JiraSurvey : INoOrganisationEventLog
    {
        /// <summary>
        /// Reads the shared static LogType, so reassigning that field changes the answer for every
        /// instance.
        /// </summary>
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        public class JiraSurveyStructure : ILogStructure
        {
            public string IssueId { get; set; }

            public string Rating { get; set; }      

            public string AgentDisplayName { get; set; }

            public string Comment { get; set; }

            public string FeedbackDate { get; set; }

            public string RequestTypeName { get; set; }


        }

        /// <summary>
        /// Stores the given structure as is, without copying it, so later edits to that object show
        /// up in the payload.
        /// </summary>
        public JiraSurvey(JiraSurveyStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Every parameter defaults to null, so new JiraSurvey(rating: "5") yields a structure
        /// whose other five fields are null.
        /// </summary>
        public JiraSurvey(string issueId = null, string rating = null, string agentDisplayName = null, string comment = null, string feedbackDate = null, string requestTypeName = null)
        {

            LogStructure = new JiraSurveyStructure
            {
                IssueId = issueId,
                Rating = rating,
                AgentDisplayName = agentDisplayName,
                Comment = comment,
                FeedbackDate = feedbackDate,
                RequestTypeName = requestTypeName,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.JIRA_SURVEY;

        public static string Source = "Jira";

    }
}
