using System.Data.Entity;
using Dorlavex.Identity;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Entities
{
    /// <summary>
    /// Encapsulates basic user authorisation data for a specific user.
    /// </summary>
    public interface IAuthorisationUser : IUserIdentifier, ILicencedUser
    {
        /// <summary>
        /// Gets the profile ID for the user.
        /// </summary>
        int? ProfileID { get; }

        /// <summary>
        /// Gets the name of the group that the user belongs to.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// Gets the user's territory.
        /// </summary>
        string Territory { get; }

        /// <summary>
        /// Gets the user's team.
        /// </summary>
        string Team { get; }

        /// <summary>
        /// Gets the profile the user belongs to.
        /// </summary>
        Profile Profile { get; }
    }
}
