/*
 * Checks small value types and helpers from the master layer using hand-written stubs: Authoriser
 * answers one administration question from a settable flag, and UserSettings serves Setting rows
 * from a list filtered by user ID. The remaining tests need no stubs and call the types directly.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Values;
using Dorlavex.Query;
using Shared.Exceptions;
using Shared.Security;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Sign-in names, administrable user IDs, per-user style settings, query flags and encrypted settings in 041.
    /// </summary>
    public class MasterValuesTests
    {
        /// <summary>
        /// Only CurrentUserCanAdministerUser varies; the Authorise methods never throw and the
        /// other questions answer false.
        /// </summary>
        private class Authoriser : IUserAuthoriser
        {
            public bool CanAdminister { get; set; }
            public bool CurrentUserCanAdministerUser(UserId userId) => CanAdminister;
            public void AuthoriseCanAdministerSomeUsers() { }
            public void AuthoriseCanAdministerUser(UserId userId) { }
            public void AuthoriseCanAdministerUserOrIsCurrentUser(UserId userId) { }
            public bool CurrentUserCanAssignProfile(int profileIdToAssign) => false;
            public bool CurrentUserCanAssignProfileSettings(IDictionary<string, bool> settings) => false;
            public bool UserCanChangeTheirOwnPassword(UserId userId) => false;
            public IList<string> GetRestrictedProfileSettings() => new List<string>();
        }

        private class UserSettings : IUserSettingRepository
        {
            public List<Setting> Settings { get; } = new List<Setting>();
            /// <summary>
            /// Filters on the wrapped ID's value, so a row added for user 3 is seen only when 3 is
            /// requested.
            /// </summary>
            public IEnumerable<Setting> GetAllSettingsForUser(AdministrableUserId userID) => Settings.Where(s => s.UserID == userID.Value);
            public void CloneForUser(AdministrableUserId fromUserID, UserId toUserID) { }
            public bool GetBooleanSettingValue(AdministrableUserId userID, string settingName) => false;
        }

        [Theory]
        [InlineData(" Jo@Corp ", "jo@corp", "jo")]
        [InlineData("DORLAVEX", "dorlavex", "dorlavex")]
        public void Usernames_match_trimmed_and_in_lower_case_with_or_without_domain(string typed, string value, string bare)
        {
            // ' Jo@Corp ' becomes 'jo@corp' and, without the domain, 'jo'; only the bare name
            // 'dorlavex' equals Username.Dorlavex.
            var username = Username.From(typed);

            Assert.Equal(value, username.Value);
            Assert.Equal(bare, username.RemoveDomain().Value);
            Assert.Equal(bare == "dorlavex", username.RemoveDomain() == Username.Dorlavex);
        }

        [Fact]
        public void An_empty_username_is_refused()
        {
            // Whitespace alone counts as empty, so creating the value throws rather than yielding
            // an empty name.
            Assert.Throws<Vogen.ValueObjectValidationException>(() => Username.From("  "));
        }

        [Fact]
        public void Only_an_administrator_of_the_user_gets_an_administrable_id()
        {
            var authoriser = new Authoriser();

            // With the flag false the factory throws; once it is true, the factory wraps 7
            // unchanged.
            Assert.Throws<NotAuthorisedException>(() => AdministrableUserId.FromAuthorised(authoriser, UserId.From(7)));
            authoriser.CanAdminister = true;
            Assert.Equal(7, AdministrableUserId.FromAuthorised(authoriser, UserId.From(7)).Value);
        }

        [Theory]
        [InlineData(null, false, true)]
        [InlineData("{\"bold\":true,\"redNegatives\":true}", true, true)]
        [InlineData("{\"bold\":true,\"colour\":\"red\"}", false, true)]
        [InlineData("not json", false, true)]
        public void Style_settings_come_from_the_users_setting_else_defaults(string json, bool bold, bool redGreen)
        {
            var settings = new UserSettings();
            if (json != null)
            {
                settings.Settings.Add(new Setting { UserID = 3, Name = "UserFSStylePreference", Value = json });
            }

            // No row, or a value that is not JSON, gives the defaults: bold and red negatives off,
            // red-green variances on. With colour and no redNegatives, bold also reads false, so
            // that stored value is not applied.
            var style = FSUserStyleSettings.Retrieve(settings, 3);

            Assert.Equal(bold, style.bold);
            Assert.Equal(bold, style.redNegatives);
            Assert.Equal(redGreen, style.redGreenPercentVariances);
        }

        [Theory]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        public void Hybrid_streams_need_the_fs_app(bool fsApp, bool hybrid, bool expected)
        {
            // Hybrid streams report true only when the FS app flag is also set; inverse variance
            // is true in both rows.
            IQueryFlags flags = new Dorlavex.Master.Contexts.Query.QueryFlags(fsApp, true, hybrid, false, false, false, false);

            Assert.Equal(fsApp, flags.IsFSApp);
            Assert.Equal(expected, flags.IsFSHybridStreams);
            Assert.True(flags.IsFSInverseVariance);
        }

        [Fact]
        public void Encrypted_settings_read_back_as_plain_text()
        {
            var stored = RijndaelManagedEncryption.EncryptRijndael("s3cret", "salt-1");

            // Decrypting with the same salt that was used to encrypt returns the original text
            // through the shared cache instance.
            Assert.Equal("s3cret", RijndaelDecryptionCache.Instance().GetOrDecryptSetting("SMTP_Password", stored, "salt-1"));
        }
    }
}
