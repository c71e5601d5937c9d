using Dorlavex.Master.Constants;

namespace Dorlavex.Master.Authorisers
{
    /// <summary>
    /// Authorisation service for Settings.
    /// </summary>
    public interface ISettingsAuthoriser
    {
        /// <summary>
        /// Authorises the specified setting.
        /// </summary>
        void Authorise();

        /// <summary>
        /// Authorises using the delete endpoint.
        /// </summary>
        void AuthoriseDelete();

        /// <summary>
        /// Authorises using the global read endpoint.
        /// </summary>
        void AuthoriseReadGlobal(string settingName = null);

        /// <summary>
        /// Authorises that the user has, or his organisation has, user settings.
        /// </summary>
        void AuthoriseUserHasSettingsProfile();

        /// <summary>
        /// Authorises using the global write endpoint.
        /// </summary>
        void AuthoriseWriteGlobal();
    }
}
