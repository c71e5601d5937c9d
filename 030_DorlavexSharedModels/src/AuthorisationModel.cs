using System;

namespace Dorlavex.SharedModels
{
    /// <summary>
    /// Minimal identity with a time zone. IAuthorisationRequestor separately adds profile and group
    /// checks.
    /// </summary>
    public interface IAppUser
    {
        int ID { get; }
        TimeZoneInfo TimeZoneInfo { get; }
        string Username { get; }
    }

    /// <summary>
    /// Checks come in two forms. HasProfileSetting, IsAuthorised and the Is* group checks return a
    /// bool. Authorise, AuthorisePrivilegedUser and AuthoriseSuperuser return nothing, so callers
    /// that need a result to branch on should use the bool forms. CanAdminister returns a bool
    /// despite the void-style wording of its summary.
    /// </summary>
    public interface IAuthorisationRequestor
    {
        /// <summary>
        /// User ID.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Username for the user.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// The user's Profile ID from Admin.
        /// </summary>
        int? ProfileID { get; }

        /// <summary>
        /// Get the user's Profile Name from Admin.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// The user's group from Admin tagged as 'Dorlavex Territory'.
        /// </summary>
        string Territory { get; }

        /// <summary>
        /// The user's group from Admin tagged as 'Dorlavex Team'.
        /// </summary>
        string Team { get; }

        /// <summary>
        /// The user's team/licence from Admin.
        /// </summary>
        string DorlavexLicence { get; }

        #region Profile Permissions
        /// <summary>
        /// Check if the user has a specific permission.
        /// </summary>
        /// <returns>True or False</returns>
        bool HasProfileSetting(string profileSetting);

        /// <summary>
        /// Check if the user has a specific permission and return false if not. A false return is the equivalent to the AuthoriseFailed event being raised.
        /// </summary>
        bool IsAuthorised(string profileSetting);
        #endregion

        #region Group Permissions
        /// <summary>
        /// Check if the user has Privileged User (as an alternative to Admin).
        /// </summary>
        bool IsPrivilegedUser();

        /// <summary>
        /// Checks if the user has a group membership of "Dorlavex Superuser"
        /// </summary>
        bool IsSuperUser();

        /// <summary>
        /// Checks if the user has a group membership of
        /// * "ADMIN: Admin"
        /// </summary>
        bool IsAdministrator();

        /// <summary>
        /// Check if the user has a specific permission.
        /// </summary>
        void Authorise(string profileSetting);
        #endregion

        #region Responsibility Area Privileges
        /// <summary>
        /// Check if the user has rights to a specific admin area
        /// </summary>
        void AuthorisePrivilegedUser();

        /// <summary>
        /// Check if the user has rights to a specific admin area
        /// </summary>
        void AuthoriseSuperuser();

        /// <summary>
        /// Check if the user has rights to a specific admin area.
        /// </summary>
        /// <param name="administrationArea"></param>
        bool CanAdminister(string administrationArea);
        #endregion
    }
}
