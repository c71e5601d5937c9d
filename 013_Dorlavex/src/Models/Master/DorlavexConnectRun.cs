/*
 * Records one job submitted for a connector version, with the channel and branch actually used,
 * submit, start and finish times, the job ID, an integer status and a message.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class DorlavexConnectRun
    {
        public DorlavexConnectRun()
        {
        }

        public int ID { get; set; }
        public int DorlavexConnectVersionID { get; set; }
        public string ActualChannel { get; set; }
        public string ActualBranch { get; set; }
        public DateTimeOffset JobSubmitted { get; set; }
        /// <summary>
        /// Start and finish are nullable while JobSubmitted is not, so a run can be stored as soon
        /// as it is submitted and filled in later.
        /// </summary>
        public Nullable<DateTimeOffset> JobStarted { get; set; }
        public Nullable<DateTimeOffset> JobFinished { get; set; }
        public string JobID { get; set; }
        public int JobStatus { get; set; }
        public string JobMessage { get; set; }

        public virtual DorlavexConnectVersion DorlavexConnectVersion { get; set; }
    }
}
