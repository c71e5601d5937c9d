/*
 * Answers permission and group-membership checks for the current user from a cache of the user's
 * profile and groups. The profile settings are copied into a list on first use and reused for the
 * life of the instance.
 */
using Dorlavex.Cloud.Entities;
using Shared.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Cloud.Models.Users
{
    public class CloudAuthorisationRequestor : ICloudAuthorisationRequestor
    {
        internal CloudAuthorisationRequestor(ICloudUserProfileAndGroupsCache cloudUserProfileAndGroupsCache)
        {
            CloudUserProfileAndGroupsCache = cloudUserProfileAndGroupsCache;
        }

        /// <summary>
        /// Provides the necessary data to handle authorisation.
        /// </summary>
        private ICloudUserProfileAndGroupsCache CloudUserProfileAndGroupsCache { get; set; }

        private List<Entities.ProfileSetting>? _userProfileSettings { get; set; }

        private IEnumerable<Entities.ProfileSetting> UserProfileSettings
        {
            get
            {
                // If the cache has no value or no profile, an empty list is stored, so every later
                // IsAuthorised call returns false.
                if (_userProfileSettings is null)
                    _userProfileSettings = CloudUserProfileAndGroupsCache.Value?.Profile?.ProfileSettings.ToList() ?? new();

                return _userProfileSettings;
            }
        }

        public bool IsAuthorised(string profileSetting)
        {
            // The name match ignores case and also needs Value to be true: a setting "EditUsers"
            // set to true grants "editusers".
            return UserProfileSettings.Any(s => s.Name.ToLower() == profileSetting.ToLower() && s.Value);
        }

        public void ThrowIfUnauthorised(string profileSetting)
        {
            // This check runs first, so a missing user name raises NotAuthenticatedException
            // before any permission lookup.
            if (string.IsNullOrWhiteSpace(CloudUserProfileAndGroupsCache.Value.UserName))
                throw new NotAuthenticatedException();

            if (!IsAuthorised(profileSetting))
                throw new NotAuthorisedException();
        }

        public bool IsMemberOfGroup(int groupId)
        {
            return CloudUserProfileAndGroupsCache.Value.Groups.Any(g => g.ID == groupId);
        }
    }
}
