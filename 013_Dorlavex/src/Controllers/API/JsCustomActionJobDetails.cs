using System;
using Dorlavex.Master.Models;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// The state of a custom action's latest job as the web client polls it.
    /// </summary>
    public class JsCustomActionJobDetails
    {
        public JsCustomActionJobDetails(int id, DateTime? jobStart, JobID jobID, string type, string jobStatus, string jobMessage)
        {
            ID = id;
            JobStart = jobStart;
            JobID = jobID;
            Type = type;
            JobStatus = jobStatus;
            JobMessage = jobMessage;
        }

        public int ID { get; }
        public DateTime? JobStart { get; }
        public JobID JobID { get; }
        public string Type { get; }
        public string JobStatus { get; }
        public string JobMessage { get; }
    }
}
