/*
 * Exposes a user identifier through one read-only property.
 */
using Dorlavex.Master.Models.Users;

namespace Dorlavex.Master.Entities
{
    public interface IUserIdentifierProvider
    {
        IUserIdentifier UserIdentifier { get; }
    }
}
