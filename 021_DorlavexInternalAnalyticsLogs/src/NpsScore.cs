/*
 * Wraps one NPS score row as a log record of type NPS_SCORE from source "Excel". Division, email
 * address, score and comments are kept as text and passed to MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class NPSScore : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Score is a string, so no range check applies; "10" and "ten" are both stored as given.
        /// </summary>
        public class NPSScoreStructure : ILogStructure
        {
            public string Division { get; set; }

            public string EmailAddress { get; set; }      

            public string Score { get; set; }

            public string Comments { get; set; }


        }

        public NPSScore(NPSScoreStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// new NPSScore(score: "9") gives a structure with Division, EmailAddress and Comments set
        /// to null.
        /// </summary>
        public NPSScore(string division = null, string emailAddress = null, string score = null, string comments = null)
        {

            LogStructure = new NPSScoreStructure
            {
                Division = division,
                EmailAddress = emailAddress,
                Score = score,
                Comments = comments,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        public static TypeEnum LogType = TypeEnum.NPS_SCORE;

        public static string Source = "Excel";

    }
}
