/*
 * Wraps one Jira worklog entry as a log record of type JIRA_WORKLOG from source "Jira". Twelve
 * text fields live in the nested structure. Either constructor fills it, from a ready structure or
 * from optional arguments, and PayloadToString hands it to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class JiraWorklog : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// All twelve fields are strings, including the dates and TimeSpentSeconds, so values keep
        /// whatever text format the caller supplies.
        /// </summary>
        public class JiraWorklogStructure : ILogStructure
        {
            public string WorklogId { get; set; }

            public string IssueId { get; set; }

            public string AuthorName { get; set; }

            public string AuthorEmail { get; set; }

            public string UpdateAuthorName { get; set; }

            public string UpdateAuthorEmail { get; set; }

            public string CreatedDate { get; set; }

            public string UpdatedDate { get; set; }

            public string StartedDate { get; set; }

            public string WorklogComment { get; set; }

            public string TimeSpent { get; set; }

            public string TimeSpentSeconds { get; set; }


        }

        /// <summary>
        /// Keeps the caller's structure reference; a null argument leaves LogStructure null.
        /// </summary>
        public JiraWorklog(JiraWorklogStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Parameters map one to one onto the structure in declared order. With twelve strings of
        /// the same type, named arguments prevent silent swaps, for example between the author and
        /// the update author.
        /// </summary>
        public JiraWorklog(string worklogId = null, string issueId = null, string authorName = null, string authorEmail = null, string updateAuthorName = null, string updateAuthorEmail = null, string createdDate = null, string updatedDate = null, string startedDate = null, string worklogComment = null, string timeSpent = null, string timeSpentSeconds = null)
        {

            LogStructure = new JiraWorklogStructure
            {
                WorklogId = worklogId,
                IssueId = issueId,
                AuthorName = authorName,
                AuthorEmail = authorEmail,
                UpdateAuthorName = updateAuthorName,
                UpdateAuthorEmail = updateAuthorEmail,
                CreatedDate = createdDate,
                UpdatedDate = updatedDate,
                StartedDate = startedDate,
                WorklogComment = worklogComment,
                TimeSpent = timeSpent,
                TimeSpentSeconds = timeSpentSeconds,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        /// <summary>
        /// Both fields are static and public, so LogType and Source are shared by all instances and
        /// read by GetLogType and GetSource.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.JIRA_WORKLOG;

        public static string Source = "Jira";

    }
}
