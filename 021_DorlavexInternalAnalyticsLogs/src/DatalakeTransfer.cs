/*
 * Wraps one set of task status fields as a log entry of type DATALAKE_TRANSFER with source "IA
 * Extraction". A caller either passes a ready DatalakeTransferStructure or gives the separate
 * strings to the second constructor, which builds the structure. After that, GetLogType and
 * GetSource answer from the class's static fields, and PayloadToString hands the held structure to
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class DatalakeTransfer : INoOrganisationEventLog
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
        /// Keeps the given structure by reference, so later changes to that object show up in every
        /// later payload. A null argument leaves LogStructure null.
        /// </summary>
        public DatalakeTransfer(DatalakeTransferStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Every parameter defaults to null, so callers can name only the fields they have and the
        /// rest stay null. Run times, next run and latest record date are stored as text exactly as
        /// passed, with no parsing.
        /// </summary>
        public DatalakeTransfer(string tasklist = null, string taskId = null, string queryClass = null,
            string status = null, string lastRunStart = null, string lastRunStatus = null,
            string lastRunSuccessfulStart = null, string nextRunAt = null, string latestRecordDate = null)
        {
            LogStructure = new DatalakeTransferStructure
            {
                Tasklist = tasklist,
                TaskId = taskId,
                QueryClass = queryClass,
                Status = status,
                LastRunStart = lastRunStart,
                LastRunStatus = lastRunStatus,
                LastRunSuccessfulStart = lastRunSuccessfulStart,
                NextRunAt = nextRunAt,
                LatestRecordDate = latestRecordDate
            };
        }


        public static TypeEnum LogType = TypeEnum.DATALAKE_TRANSFER;
        public static string Source = "IA Extraction";
        /// <summary>
        /// This is get-only, but the object behind it is mutable through its setters. Reading a
        /// field means casting back to DatalakeTransferStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class DatalakeTransferStructure : ILogStructure
        {
            public string Tasklist { get; set; }
            public string TaskId { get; set; }
            public string QueryClass { get; set; }
            public string Status { get; set; }
            public string LastRunStart { get; set; }
            public string LastRunStatus { get; set; }
            public string LastRunSuccessfulStart { get; set; }
            public string NextRunAt { get; set; }
            public string LatestRecordDate { get; set; }
        }
    }
}
