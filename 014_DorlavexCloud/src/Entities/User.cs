/*
 * Entity for a cloud user: contact and locale details, password hash fields and last sign-in. It
 * also holds the profile and groups that ICloudUserMembership exposes for permission checks.
 */
using System;
using System.Collections.Generic;
using Shared.Security;

namespace Dorlavex.Cloud.Entities
{
    public class User : ICloudUserMembership, IPasswordDetails
    {
        public User()
        {
            // Groups starts empty; CloudEntitiesModel maps it to the UserGroup join table, keyed
            // by UserID and GroupID.
            Groups = new HashSet<Group>();
        }

        public int ID { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Language { get; set; }
        public string Timezone { get; set; }
        public int? ProfileID { get; set; }
        public bool IsSSOAuthenticated { get; set; }
        public string HashedPassword { get; set; }
        public string Salt { get; set; }
        public string HashScheme { get; set; }
        public DateTime? LastLogin { get; set; }

        public virtual Profile Profile { get; set; }
        public virtual ICollection<Group> Groups { get; set; }
    }
}
