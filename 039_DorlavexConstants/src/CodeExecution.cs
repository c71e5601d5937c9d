/*
 * Constants for running code previews: a one-hour default timeout, a naming pattern for preview
 * result tables, a foreground or background execution mode, job status strings and user-facing
 * messages.
 */
using System;

namespace Dorlavex.Constants
{
    public static class CodeExecution
    {
        /// <summary>
        /// 3600 seconds is one hour; code that needs a TimeSpan must convert from seconds.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 3600; // seconds
        /// <summary>
        /// Filled with string.Format and two arguments, e.g. "Sales" and 7 give
        /// "Sales_PreviewResult_7".
        /// </summary>
        public const string RESULT_TABLE_NAME_TEMPLATE = "{0}_PreviewResult_{1}";

        /// <summary>
        /// Without explicit values, Foreground is 0 and Background is 1.
        /// </summary>
        public enum ExecutionMode
        {
            Foreground,
            Background
        }

        public static class JobStatuses
        {
            public const string CANCELED = "Canceled";
            public const string COMPLETE = "Complete";
            public const string FAILED = "Failed";
            public const string IN_PROGRESS = "In Progress";
            public const string QUEUED = "Queued";
        }

        public static class Messages
        {
            public const string COMPLETED_SUCCESSFULLY = "Command(s) completed successfully.";
            public const string EXECUTION_ALREADY_TRIGGERED = "An execution is already in progress, please refresh the page.";
            public const string EXECUTION_CANCELLED = "Execution Cancelled.";
            public const string EXECUTION_MUST_FINISH_BEFORE_RETRIEVING = "Preview execution must finish before attempting to retrieve the results.";
            public const string PREVIEW_RESULTS_HAVE_CHANGED = "The preview has been executed again more recently elsewhere and the result has changed. Please run the preview again.";
        }
    }
}
