using System;

namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// Constants for basket analysis and its calculation jobs.
    /// </summary>
    public static class BasketAnalysis
    {
        /// <summary>
        /// A value to use when delimiting (list of) basket item codes.
        /// </summary>   
        public const string BASKET_ITEM_CODES_DELIMITER = "|";

        /// <summary>
        /// A value to use when delimiting (list of) basket item titles.
        /// </summary>
        public const string BASKET_ITEM_TITLES_DELIMITER = "||";


        /// <summary>
        /// Constants for the basket analysis calculation job.
        /// </summary>
        public static class CalculationJob
        {
            public static class CancellationReasons
            {
                /// <summary>
                /// The reason stored when a job is cancelled for running too long.
                /// </summary>
                public const string PROCESS_TIMED_OUT = "Process timed out.";
            }

            /// <summary>
            /// Overall status of a calculation job.
            /// </summary>
            public static class MajorStatuses
            {
                public const string CANCELLED = "Cancelled";

                public const string COMPLETED = "Completed";

                public const string EXCEPTION = "Exception";

                /// <summary>
                /// The only status that is not final.
                /// </summary>
                public const string IN_PROGRESS = "In Progress";
            }

            /// <summary>
            /// Finer-grained job status, including the steps of remote jobs.
            /// </summary>
            public static class MinorStatues
            {
                public const string CANCELLED = "Cancelled";

                public const string COMPLETED = "Completed";

                public const string EXCEPTION = "Exception";

                /// <summary>
                /// Used when writing Dorlavex DataRebates calculation requests that will later be run by the app.
                /// </summary>
                public const string QUEUED_IN_APP = "QueuedInApp";

                /// <summary>
                /// Applies to external DataRebates calculation requests.
                /// 
                /// Is set by the app when the app notices a remote job has been created, so that when
                /// the request is revisited later, the previously created remote job id is resolved.
                /// </summary>
                public const string REMOTE_JOB_CREATED = "RemoteJobCreated";

                /// <summary>
                /// Applies to external DataRebates calcalation requests.
                /// 
                /// Is set by the app when the app notices a remote job has been accepted for processing.
                /// </summary>
                public const string REMOTE_JOB_PROCESSING = "RemoteJobProcessing";

                /// <summary>
                /// Applies to external DataRebates calcalation requests.
                /// 
                /// Is set by the app when the app notices a remote job has been completed.
                /// </summary>
                public const string REMOTE_JOB_COMPLETED = "RemoteJobCompleted";

                /// <summary>
                /// Applies to external DataRebates calcalation requests.
                /// 
                /// Is set by the app after staging the rules XML file in the app.
                /// 
                /// Is read by the app when remote job results are imported to then be able to locate
                /// the cached rules XML (that is deleted as soon as it is read).
                /// </summary>
                public const string RULES_FILE_STAGED_IN_APP = "RulesFileStagedInApp";
            }
        }
    }
}
