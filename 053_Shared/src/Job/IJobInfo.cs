using System;

namespace Shared.Job
{
    /// <summary>
    /// Something that runs as a background job (a custom action, a sync script) and keeps the state
    /// of its latest run; a run writes its result set into <see cref="ResultTableName"/>.
    /// </summary>
    public interface IJobInfo
    {
        int ID { get; }
        string Name { get; }

        /// <summary>
        /// The kind of job, e.g. "SyncScript"; also names its result table.
        /// </summary>
        string JobType { get; }

        string JobID { get; set; }

        /// <summary>
        /// "Queued", "In Progress", then the final status of the run.
        /// </summary>
        string JobStatus { get; set; }

        string JobMessage { get; set; }
        DateTime? JobSubmitted { get; set; }
        DateTime? JobStart { get; set; }
        DateTime? JobFinished { get; set; }

        string ResultSchemaName { get; }
        string ResultTableName { get; }
        string EscapedResultTableName { get; }
    }
}
