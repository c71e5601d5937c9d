using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Dorlavex.Cloud.Entities;
using FluentValidation;
using Organisation = Dorlavex.Cloud.Models.Organisation;
using Dorlavex.Cloud.Models.Organisations;
using Dorlavex.Cloud.Models.Users;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Cloud
{
    /// <summary>
    /// The cloud's organisation rules through its own classes: organisation validation (name and
    /// subdomain) and the authorisation of the current user by profile setting and group.
    /// </summary>
    public class OrganisationRulesTests
    {
        // The validator and the requestor's constructor are internal to Dorlavex.Cloud.
        private static T Create<T>(string typeName, params object[] args) => (T)Activator.CreateInstance(
            typeof(Organisation).Assembly.GetType(typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// hubSpotEnabled goes to the validator's constructor.
        /// </summary>
        private static IValidator<Organisation> Validator(bool hubSpotEnabled) =>
            Create<IValidator<Organisation>>("Dorlavex.Cloud.Models.Organisations.OrganisationModelValidator", hubSpotEnabled);

        /// <summary>
        /// A valid subdomain has at least two characters, starts with a letter, ends with a letter
        /// or digit, and may hold hyphens but not dots.
        /// </summary>
        [Theory]
        [InlineData("acme", true)]
        [InlineData("a1", true)]
        [InlineData("acme-uk", true)]
        [InlineData("a", false)]
        [InlineData("a-", false)]
        [InlineData("1acme", false)]
        [InlineData("acme.uk", false)]
        [InlineData("", false)]
        public void Subdomain_must_start_with_a_letter_and_end_with_a_letter_or_digit(string subdomain, bool valid)
        {
            // The other fields are valid, so only the subdomain decides the result.
            var organisation = new Organisation { Name = "Acme", Subdomain = subdomain, RegionID = 1, IsBillable = false, TrialURL = "" };

            var result = Validator(hubSpotEnabled: false).Validate(organisation);

            Assert.Equal(valid, result.IsValid);
            // An invalid subdomain must be reported against Subdomain itself, not another
            // property.
            Assert.Equal(valid, result.Errors.All(e => e.PropertyName != nameof(Organisation.Subdomain)));
        }

        [Fact]
        public void A_billable_organisation_needs_a_HubSpot_id_when_HubSpot_is_enabled()
        {
            var organisation = new Organisation { Name = "Acme", Subdomain = "acme", RegionID = 1, IsBillable = true, TrialURL = "" };

            // The missing HubSpotID only counts when HubSpot is enabled.
            Assert.True(Validator(hubSpotEnabled: false).Validate(organisation).IsValid);
            var result = Validator(hubSpotEnabled: true).Validate(organisation);
            Assert.Contains(result.Errors, e => e.PropertyName == nameof(Organisation.HubSpotID));
        }

        // The stored organisations as a DbSet over a list, read in memory.
        private sealed class StoredOrganisations : DbSet<Dorlavex.Cloud.Entities.Organisation>, IEnumerable<Dorlavex.Cloud.Entities.Organisation>
        {
            public List<Dorlavex.Cloud.Entities.Organisation> Rows { get; } = new List<Dorlavex.Cloud.Entities.Organisation>();
            /// <summary>
            /// Enumerating through IEnumerable&lt;T&gt; reads Rows, so the set can be read without
            /// a database.
            /// </summary>
            IEnumerator<Dorlavex.Cloud.Entities.Organisation> IEnumerable<Dorlavex.Cloud.Entities.Organisation>.GetEnumerator() => Rows.GetEnumerator();
        }

        [Fact]
        public void An_organisation_keeps_its_own_name_and_subdomain_but_may_not_take_another_ones()
        {
            var stored = new StoredOrganisations();
            stored.Rows.Add(new Dorlavex.Cloud.Entities.Organisation { ID = 1, Name = "Acme", Subdomain = "acme" });
            stored.Rows.Add(new Dorlavex.Cloud.Entities.Organisation { ID = 2, Name = "Other", Subdomain = "other" });
            var validator = Create<IValidator<Organisation>>("Dorlavex.Cloud.Models.Organisations.UniqueOrganisationValidator", stored);

            // An organisation does not clash with its own row.
            Assert.True(validator.Validate(new Organisation { ID = 1, Name = "Acme", Subdomain = "acme" }).IsValid);
            // Taking organisation 2's name fails on Name only, and keeping its own subdomain
            // "acme" raises nothing.
            Assert.Equal(new[] { nameof(Organisation.Name) }, validator.Validate(new Organisation { ID = 1, Name = "Other", Subdomain = "acme" }).Errors.Select(e => e.PropertyName));
        }

        private sealed class Membership : ICloudUserMembership, ICloudUserProfileAndGroupsCache
        {
            public string UserName { get; set; }
            public Profile Profile { get; set; }
            public ICollection<Group> Groups { get; set; } = new List<Group>();
            public ICloudUserMembership Value => this;
        }

        private static ICloudAuthorisationRequestor Requestor(string userName, params int[] groupIds)
        {
            var profile = new Profile();
            // A setting stored with Value false counts as not granted.
            profile.ProfileSettings.Add(new ProfileSetting { Name = "Databases", Value = true });
            profile.ProfileSettings.Add(new ProfileSetting { Name = "CountMeasures", Value = false });
            return Create<ICloudAuthorisationRequestor>("Dorlavex.Cloud.Models.Users.CloudAuthorisationRequestor", new Membership
            {
                UserName = userName,
                Profile = profile,
                Groups = groupIds.Select(id => new Group { ID = id }).ToList()
            });
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(4, false)]
        public void Group_membership_is_read_from_the_user_groups(int groupId, bool member)
        {
            Assert.Equal(member, Requestor("ann", 3, 7).IsMemberOfGroup(groupId));
        }

        [Theory]
        [InlineData("databases", true)]
        [InlineData("CountMeasures", false)]
        [InlineData("Rebates", false)]
        public void A_profile_setting_authorises_only_when_granted(string setting, bool authorised)
        {
            Assert.Equal(authorised, Requestor("ann").IsAuthorised(setting));
        }

        [Fact]
        public void Unauthorised_and_unauthenticated_users_are_refused()
        {
            Requestor("ann").ThrowIfUnauthorised("Databases");
            Assert.Throws<NotAuthorisedException>(() => Requestor("ann").ThrowIfUnauthorised("CountMeasures"));
            // A blank user name counts as unauthenticated even for a granted setting.
            Assert.Throws<NotAuthenticatedException>(() => Requestor(" ").ThrowIfUnauthorised("Databases"));
        }
    }
}
