using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// A named group of cloud users.
    /// </summary>
    public class Group
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public virtual ICollection<User> Users { get; set; } = new HashSet<User>();
    }
}
