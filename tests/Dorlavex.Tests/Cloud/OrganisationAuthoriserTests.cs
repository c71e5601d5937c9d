/*
 * Checks the organisation authoriser's read, write and delete decisions. Real authoriser and
 * requestor types are built by reflection from the cloud assembly, over small fakes. One fake
 * supplies the user's profile settings and group IDs. Another names the current user. A third
 * returns organisation 1 with a chosen group for any lookup. Each case then either expects a
 * NotAuthorisedException or passes by not throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorlavex.Cloud.Constants;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Contexts.Authorisers;
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models.Users;
using Shared.App.Session;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Cloud
{
    /// <summary>
    /// Who may read, change and delete an organisation: organisation administrators always, others
    /// only with the permission and membership of the organisation's group.
    /// </summary>
    public class OrganisationAuthoriserTests
    {
        /// <summary>
        /// Looks the type up by full name in the assembly holding CloudEntities, failing loudly if
        /// it is missing, and calls its constructor even when that constructor is not public.
        /// </summary>
        private static T Create<T>(string typeName, params object[] args) => (T)Activator.CreateInstance(
            typeof(CloudEntities).Assembly.GetType(typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// Serves as both the membership and its cache; Value returns the instance itself, so the
        /// requestor reads back this same profile and group list.
        /// </summary>
        private sealed class Membership : ICloudUserMembership, ICloudUserProfileAndGroupsCache
        {
            public string UserName { get; set; }
            public Profile Profile { get; set; }
            public ICollection<Group> Groups { get; set; }
            public ICloudUserMembership Value => this;
        }

        private sealed class CurrentUsername : IUsernameProvider
        {
            public string Username { get; set; }
        }

        /// <summary>
        /// Ignores the id, subdomain or name asked for and always returns the one organisation set
        /// on it.
        /// </summary>
        private sealed class Organisations : IUnauthenticatedOrganisationRepository
        {
            public Organisation Organisation { get; set; }
            public Organisation GetEntityById(int? id) => Organisation;
            public Organisation FindEntityById(int? id) => Organisation;
            public Organisation FindEntityBySubdomain(string subdomain) => Organisation;
            public Organisation GetEntityBySubdomain(string subdomain) => Organisation;
            public Organisation GetEntityByName(string name) => Organisation;
        }

        /// <summary>
        /// Every setting named in settings is switched on in the profile, and the user "ann" is
        /// both the requestor and the current username. The organisation has ID 1 and the given
        /// GroupID, which may be null.
        /// </summary>
        private static IOrganisationAuthoriser Authoriser(int? organisationGroup, string[] settings, params int[] userGroups)
        {
            var profile = new Profile();
            foreach (var setting in settings)
                profile.ProfileSettings.Add(new ProfileSetting { Name = setting, Value = true });
            var requestor = Create<ICloudAuthorisationRequestor>("Dorlavex.Cloud.Models.Users.CloudAuthorisationRequestor", new Membership
            {
                UserName = "ann",
                Profile = profile,
                Groups = userGroups.Select(id => new Group { ID = id }).ToList()
            });
            return Create<IOrganisationAuthoriser>("Dorlavex.Cloud.Contexts.Authorisers.OrganisationAuthoriser",
                requestor, new CurrentUsername { Username = "ann" }, new Organisations { Organisation = new Organisation { ID = 1, GroupID = organisationGroup } });
        }

        /// <summary>
        /// Row by row: update permission plus membership of group 5 is allowed; a member of group 6
        /// is refused; no settings is refused; a null organisation group refuses even a permitted
        /// user; the organisations administration setting is allowed with no groups at all.
        /// </summary>
        [Theory]
        [InlineData(5, new[] { ProfileSettings.ORGANISATION_UPDATE }, new[] { 5 }, true)]
        [InlineData(5, new[] { ProfileSettings.ORGANISATION_UPDATE }, new[] { 6 }, false)]
        [InlineData(5, new string[0], new[] { 5 }, false)]
        [InlineData(null, new[] { ProfileSettings.ORGANISATION_UPDATE }, new[] { 5 }, false)]
        [InlineData(null, new[] { ProfileSettings.ADMINISTRATION_ORGANISATIONS }, new int[0], true)]
        public void Writing_needs_the_permission_and_the_organisation_group(int? organisationGroup, string[] settings, int[] userGroups, bool allowed)
        {
            var authoriser = Authoriser(organisationGroup, settings, userGroups);

            // An allowed case passes simply by AuthoriseWrite not throwing.
            if (allowed)
                authoriser.AuthoriseWrite(1);
            else
                Assert.Throws<NotAuthorisedException>(() => authoriser.AuthoriseWrite(1));
        }

        [Theory]
        [InlineData(new[] { 5 }, true)]
        [InlineData(new[] { 6 }, false)]
        public void Reading_needs_membership_of_the_organisation_group(int[] userGroups, bool allowed)
        {
            // The profile holds no settings, so only group membership decides the read.
            var authoriser = Authoriser(5, new string[0], userGroups);

            if (allowed)
                authoriser.AuthoriseRead(1);
            else
                Assert.Throws<NotAuthorisedException>(() => authoriser.AuthoriseRead(1));
        }

        [Fact]
        public void Deleting_is_refused_to_a_group_member_without_the_delete_permission()
        {
            // The update permission alone does not extend to deleting, while the delete permission
            // with the same group membership does.
            Assert.Throws<NotAuthorisedException>(() => Authoriser(5, new[] { ProfileSettings.ORGANISATION_UPDATE }, 5).AuthoriseDelete(1));
            Authoriser(5, new[] { ProfileSettings.ORGANISATION_DELETE }, 5).AuthoriseDelete(1);
        }
    }
}
