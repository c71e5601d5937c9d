/*
 * Holds a user's identity, contact and locale details, group, team and territory, licence flags
 * and profile settings as plain settable properties.
 */
namespace Dorlavex.Models
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using Dorlavex.Constants;
    using Dorlavex.Identity;
    using Dorlavex.Master.Licencing;

    public class UserDetails
    {
        public bool CRMLicence { get; set; }

        public string Email { get; set; }

        public string Group { get; set; }

        public GlobalIdentifier ID { get; set; }

        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check. Each entry is a
        /// loosely typed name-to-value dictionary.
        /// </summary>
        public IList<Dictionary<string, object>> Databases { get; set; } = new List<Dictionary<string, object>>();

        public bool IsAdministrator { get; set; }

        public string Language { get; set; }

        public ILicences Licences { get; set; }

        public DateTime ModifiedOn { get; set; }

        public string Name { get; set; }

        public string DorlavexLicence { get; set; }

        public GlobalIdentifier QueryAsUserID { get; set; }

        public bool RebatesLicence { get; set; }

        /// <summary>
        /// Starts empty and maps each setting name to a true or false value.
        /// </summary>
        public IDictionary<string, bool> ProfileSettings { get; set; } = new Dictionary<string, bool>();

        public string Team { get; set; }

        public string Territory { get; set; }

        public string Timezone { get; set; }

        public string Username { get; set; }
    }
}
