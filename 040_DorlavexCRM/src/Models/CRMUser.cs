using System.Collections.Generic;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// A user as seen by the CRM, with licence, restriction and profile settings.
    /// </summary>
    public class CRMUser
    {
        public bool CRMLicence { get; set; }

        public string CRMRestriction { get; set; }

        public string Group { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// True only when Username is exactly "dorlavex". The comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool IsSuperUser => Username == "dorlavex";

        public Dictionary<string, bool> ProfileSettings { get; set; }

        public string Team { get; set; }

        public string Territory { get; set; }

        public string Username { get; set; }
    }
}
