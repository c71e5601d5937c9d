using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// A named set of permissions (profile settings) given to users.
    /// </summary>
    public class Profile
    {
        public Profile()
        {
            ProfileSettings = new HashSet<ProfileSetting>();
        }

        public int ID { get; set; }

        public bool IsUserProfile { get; set; }

        public string Name { get; set; }

        public virtual ICollection<ProfileSetting> ProfileSettings { get; set; }
    }
}
