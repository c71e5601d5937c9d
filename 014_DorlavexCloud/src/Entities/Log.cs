using System;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// A cloud log or audit row: what happened, to which component, for which organisation and user.
    /// </summary>
    public class Log
    {
        public int ID { get; set; }

        public string Component { get; set; }

        public string Detail { get; set; }

        public DateTime Moment { get; set; }

        public int? OrganisationID { get; set; }

        public string Subdomain { get; set; }

        public string Type { get; set; }

        public string Username { get; set; }
    }
}
