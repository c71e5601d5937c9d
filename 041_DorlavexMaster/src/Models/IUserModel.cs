/*
 * Combines the contact, identity, identifiable and licence contracts with name, group, team and
 * territory strings into one user model.
 */
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Models.Users;
using Shared.Models;

namespace Dorlavex.Master.Models
{
    public interface IUserModel : IUserCommunication, IUserIdentifier, IIdentifiable, ILicencedUser
    {
        string Name { get; set; }

        string Group { get; set; }

        string Team { get; set; }

        string Territory { get; set; }
    }
}
