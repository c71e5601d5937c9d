using Dorlavex.Models.CRMEmail;
using System;

namespace Dorlavex.Models.CRM
{
    /// <summary>
    /// An activity as the agenda email shows it: times in the user's zone, how it falls on the
    /// day, and a link to it in the CRM.
    /// </summary>
    public class AgendaActivity
    {
        public DateTime Date { get; set; }

        public DateTime? End { get; set; }

        public DayGroup Group { get; set; }

        public int ID { get; set; }

        public string Location { get; set; }

        public DateTime? Start { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// The time text of the activity for its group, e.g. "All day", "Ends 17:00" or "09:00 - 10:00".
        /// </summary>
        public string Time { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }
    }
}
