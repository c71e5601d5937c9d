/*
 * Sends email about a changed address or password, given the display name and user language.
 */
namespace Dorlavex.UserEmails
{
    public interface IUserDetailsEmailNotifier
    {
        void EmailEmailHasBeenChanged(string newEmailAddress, string oldEmailAddress, string displayName,
            string userLanguage);
        void EmailPasswordHasChanged(string emailAddress, string displayName, string userLanguage);
    }
}
