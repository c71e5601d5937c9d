/*
 * Immutable user identity copied from an authorisation user's ID and username; because the
 * constructor is private, FromAuthorisationUser is the only way to create one.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Rebates.CoreServices
{
    internal class User : IUser
    {
        private User(int id, string username)
        {
            ID = id;
            Username = username;
        }

        public int ID { get; }
        public string Username { get; }

        public static User FromAuthorisationUser(IAuthorisationUser user)
        {
            return new User(user.ID, user.Username);
        }
    }
}
