using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    /// <summary>
    /// A cloud user's name with the profile and groups its permissions come from.
    /// </summary>
    public interface ICloudUserMembership
    {
        string UserName { get; }

        Profile Profile { get; }

        ICollection<Group> Groups { get; }
    }
}
