using Dorlavex.Identity;
using System.Collections.Generic;

namespace Dorlavex.Master.Authorisers
{
    /// <summary>
    /// Authorises user access. This is intended for internal use by the master app &amp; ORP app only.
    /// </summary>
    public interface IUserAuthoriser
    {
        /// <summary>
        /// Throws an exception if the current user cannot administer some users.
        /// </summary>
        void AuthoriseCanAdministerSomeUsers();

        /// <summary>
        /// Throws an exception if the current user cannot administer the specified user.
        /// </summary>
        /// <param name="userId">The user</param>
        void AuthoriseCanAdministerUser(UserId userId);

        /// <summary>
        /// Throws unless the current user can administer the specified user or is that same user,
        /// so a user can act on their own record without admin rights.
        /// </summary>
        void AuthoriseCanAdministerUserOrIsCurrentUser(UserId userId);

        /// <summary>
        /// Indicates whether the current user can administer the specified user.
        /// </summary>
        bool CurrentUserCanAdministerUser(UserId userId);

        /// <summary>
        /// Gets a value indicating whether the current user is a profile manager, and also
        /// is able to assign the specified profile ID to users.
        /// </summary>
        bool CurrentUserCanAssignProfile(int profileIdToAssign);

        /// <summary>
        /// Determines whether the current user has permission to set all of the specified
        /// profile settings.
        /// </summary>
        /// <param name="settings">The profile settings.</param>
        /// <returns>True, if the current user can use all of the profile settings.</returns>
        bool CurrentUserCanAssignProfileSettings(IDictionary<string, bool> settings);

        /// <summary>
        /// Indicates whether the specified user may change their own password.
        /// </summary>
        bool UserCanChangeTheirOwnPassword(UserId userId);

        /// <summary>
        /// Gets the names of profile settings the current user may not assign.
        /// </summary>
        IList<string> GetRestrictedProfileSettings();
    }
}
