namespace Dorlavex.Master.Models
{
    using Shared.Models;

    /// <summary>
    /// Profile is a collection of settings which determine what a user is allowed to do (Some settings don't relate to security).
    /// </summary>
    public interface IProfile : IModel
    {
        /// <summary>
        /// Profile ID
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Profile Name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// This Profile is not editable by default
        /// </summary>
        bool IsSystemProfile { get; }

        /// <summary>
        /// This Profile only contains specific user settings
        /// </summary>
        bool IsUserProfile { get; }

        /// <summary>
        /// This Profile can be assigned to Users.
        /// Hide the Profile if set to false.
        /// </summary>
        bool ShowForUsers { get; }
    }
}
