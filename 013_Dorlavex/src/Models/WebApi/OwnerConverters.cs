/*
 * Copies ID, Name and Username from either of two User types into a new Owner. The user passed in
 * must not be null, since its members are read directly.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;

namespace Dorlavex.Models.WebApi
{
    public static class OwnerConverters
    {
        public static Owner FromContextUser(Dorlavex.Master.Models.User user)
            => new Owner { ID = user.ID, Name = user.Name, Username = user.Username };

        /// <summary>
        /// Internal, so only this assembly converts from Dorlavex.Models.Master.User.
        /// </summary>
        internal static Owner FromMasterUser(Dorlavex.Models.Master.User user)
            => new Owner { ID = user.ID, Name = user.Name, Username = user.Username };
    }
}
