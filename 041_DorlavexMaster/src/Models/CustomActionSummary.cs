/*
 * Immutable snapshot of a custom action for listing. The constructor copies its fourteen arguments
 * into get-only properties without checks, so nulls pass through. Compared with CustomAction it
 * leaves out the code, icon, solution item identifier, submit and finish times and the export
 * flag.
 */
using System;

namespace Dorlavex.Master.Models
{
    public class CustomActionSummary
    {
        /// <summary>
        /// Arguments are positional and many are adjacent strings, so swapping name with
        /// description or status with message compiles and is stored silently.
        /// </summary>
        public CustomActionSummary(int id, string type, string name, string scheduleJSON, DateTime? nextRun, string description, string group, string language, int? solutionID, JobID jobID, string jobStatus, string jobMessage, DateTime? jobStart, System.Collections.Generic.IEnumerable<MiniCustomActionDto> triggeredBy)
        {
            this.ID = id;
            this.Type = type;
            this.Name = name;
            this.ScheduleJSON = scheduleJSON;
            this.NextRun = nextRun;
            this.Description = description;
            this.Group = group;
            this.Language = language;
            this.SolutionID = solutionID;
            this.JobID = jobID;
            this.JobStatus = jobStatus;
            this.JobMessage = jobMessage;
            this.JobStart = jobStart;
            // Keeps the sequence it was handed rather than a copy, so later changes to an
            // underlying list show through TriggeredBy.
            this.TriggeredBy = triggeredBy;

        }

        public int ID { get; }

        public string Type { get; }

        public string Name { get; }

        public string ScheduleJSON { get; }

        public DateTime? NextRun { get; }

        public string Description { get; }

        public string Group { get; }

        public string Language { get; }

        public int? SolutionID { get; }

        public JobID JobID { get; }
        public string JobStatus { get; }
        public string JobMessage { get; }
        public DateTime? JobStart { get; }
        public System.Collections.Generic.IEnumerable<MiniCustomActionDto> TriggeredBy { get; }
    }
}
