/*
 * Sends sign-in details and a password to a user model that also has a language.
 */
using Dorlavex.Master.Models;
using Shared.Models;

namespace Dorlavex.UserEmails
{
    public interface ISendEmailSignInDetails
    {
        void Send<T>(T user, string password)
            where T : IUserModel, IHasLanguage;
    }
}
