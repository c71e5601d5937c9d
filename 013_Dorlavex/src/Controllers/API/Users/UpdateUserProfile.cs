/*
 * Decides whether a user points at a shared profile or owns a per-user profile that holds
 * individual settings. It also removes a per-user profile that is no longer needed. Viewer
 * licences are forced onto the profile named Viewer, or onto a per-user copy of its settings when
 * an existing user is saved with no profile chosen.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers.API.Users
{
    public static class UpdateUserProfile
    {
        public static void Update(bool isNewUser, string dorlavexLicence, Dictionary<string, bool> settings, int? profileID, User user, DbSet<Profile> profiles)
        {
            var isViewerUser = dorlavexLicence == "Viewer";

            if (isViewerUser)
            {
                // First throws if no profile is named Viewer.
                var viewerProfile = profiles.First(p => p.Name == "Viewer");

                var profileWasOriginallyNotSet = !profileID.HasValue;

                // New viewers, and existing viewers saved with a profile ID, are switched to the
                // Viewer profile. An existing viewer saved without a profile ID instead gets
                // individual settings built from the Viewer profile's settings.
                if ((isNewUser || !profileWasOriginallyNotSet))
                {
                    profileID = viewerProfile.ID;
                }
                else
                {
                    settings = CreateViewerUserSpecificProfileSettings.Create(settings, viewerProfile.ProfileSettings);
                }
            }

            if (profileID.HasValue)
            {
                // Choosing a shared profile first deletes the user's own per-user profile from the
                // set.
                if (user.Profile != null && user.Profile.IsUserProfile)
                    profiles.Remove(user.Profile);

                user.ProfileID = profileID;
            }
            else if (settings.Count > 0)
            {
                // An existing per-user profile is reused, but a shared profile is never edited; a
                // new profile is created in its place.
                if (user.Profile == null || !user.Profile.IsUserProfile)
                {
                    user.Profile = new Profile();
                }

                user.Profile.Name = user.Username;
                user.Profile.IsUserProfile = true;

                if (isViewerUser)
                {
                    // Viewers start from an empty setting list, so only the settings built above
                    // remain.
                    user.Profile.ProfileSettings.Clear();
                }

                foreach (var key in settings)
                {
                    user.Profile[key.Key] = key.Value;
                }
            }
            else
            {
                // With no profile ID and no settings, the per-user profile is removed and the user
                // is left without a profile. settings must be non-null whenever profileID is null,
                // because its Count is read.
                if (user.Profile != null && user.Profile.IsUserProfile)
                    profiles.Remove(user.Profile);

                user.ProfileID = null;
            }
        }
    }
}
