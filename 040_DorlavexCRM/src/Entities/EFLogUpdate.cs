using System;

namespace Dorlavex.CRM.Entities
{
    /// <summary>
    /// A row of the [LogUpdate] table: one log entry of the update named by UpdateID.
    /// </summary>
    public class EFLogUpdate
    {
        public int ID { get; set; }
        public int UpdateID { get; set; }
        public DateTime Moment { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }

        public virtual EFUpdate Update { get; set; }
    }
}
