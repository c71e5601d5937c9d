/*
 * Checks SystemSettingRepository's password rules and one guarded setter against a Store that
 * keeps global settings as strings in a case-insensitive dictionary. Each test seeds the store's
 * Global map and builds the repository with a RefusingAuthoriser that throws from every check. It
 * then calls IsPasswordValid or the Application_Url property. Because every check is refused, the
 * password tests pass only if IsPasswordValid reads its policy without letting that exception out.
 * The setter test expects the refusal to surface and the stored value to stay as seeded.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Repositories;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The password policy and a guarded setter of SystemSettingRepository over an in-memory global store.
    /// </summary>
    public class SystemSettingRepositoryTests
    {
        /// <summary>
        /// Implements only the global string, int and bool reads and writes, all over Global. Every
        /// other member throws NotSupportedException, so a repository call that strays into user,
        /// database, feature-flag or list settings fails the test at once.
        /// </summary>
        private class Store : IBaseSettingContext
        {
            /// <summary>
            /// Keys compare ignoring case, so a seeded key is found whatever casing the repository
            /// asks for; passwordminimumlength, for example, matches PasswordMinimumLength.
            /// </summary>
            public Dictionary<string, string> Global { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string GetGlobalSettingValueOrDefault(string name) => Global.TryGetValue(name, out var v) ? v : null;
            /// <summary>
            /// A missing key gives null, which is how the unset-policy test leaves every minimum
            /// unset. A stored value that isn't a whole number makes int.Parse throw
            /// FormatException.
            /// </summary>
            public int? FindGlobalValue_Int(string name) => Global.TryGetValue(name, out var v) ? int.Parse(v) : (int?)null;
            /// <summary>
            /// bool.Parse accepts "true" in any casing, which is why the seeded "true" works. With
            /// no key, the caller's default is returned.
            /// </summary>
            public bool FindGlobalValue_Bool(string name, bool defaultValue = false) => Global.TryGetValue(name, out var v) ? bool.Parse(v) : defaultValue;
            /// <summary>
            /// The encrypted flag is ignored and the value is stored as given, so a later read
            /// returns exactly what was written.
            /// </summary>
            public void SetGlobalValue(string name, string value, bool encrypted = false) => Global[name] = value;
            public void SetGlobalValue_Bool(string name, bool value) => Global[name] = value.ToString();
            public void SetGlobalValue_Int(string name, int value) => Global[name] = value.ToString();

            public T GetGlobalSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetCurrentUserSettingValueOrDefault(string name) => throw new NotSupportedException();
            public T GetCurrentUserSettingValueOrDefault<T>(string name) => throw new NotSupportedException();
            public string GetDatabaseSettingValueOrDefault(string name, int databaseID) => throw new NotSupportedException();
            public T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID) => throw new NotSupportedException();
            public bool FindFeatureFlagSettingForCurrentUser(string settingName, bool defaultValue = false) => throw new NotSupportedException();
            public bool FindFeatureFlagSettingForUser(string settingName, int userID, bool defaultValue = false) => throw new NotSupportedException();
            public IList<T> FindGlobalValue_List<T>(string name) => throw new NotSupportedException();
            public string FindUserValue(string name, int userID) => throw new NotSupportedException();
            public int? FindUserIDBySettingValue(string name, string value) => throw new NotSupportedException();
            public void RemoveUserSetting(string name, int userID) => throw new NotSupportedException();
            public void SetUserValue(string name, int userID, string value, bool encrypted = false) => throw new NotSupportedException();
            public void SetGlobalValue_List<T>(string name, IList<T> value) => throw new NotSupportedException();
            public void SetSettingValue(EFSetting setting, string name, string value, int? databaseID = null, bool isEncrypted = false) => throw new NotSupportedException();
        }

        /// <summary>
        /// Throws NotAuthorisedException from every check. Any repository path that consults it
        /// without catching the exception therefore ends with that exception.
        /// </summary>
        private class RefusingAuthoriser : ISettingsAuthoriser
        {
            public void Authorise() => throw new NotAuthorisedException();
            public void AuthoriseDelete() => throw new NotAuthorisedException();
            public void AuthoriseReadGlobal(string settingName = null) => throw new NotAuthorisedException();
            public void AuthoriseUserHasSettingsProfile() => throw new NotAuthorisedException();
            public void AuthoriseWriteGlobal() => throw new NotAuthorisedException();
        }

        /// <summary>
        /// The policy seeded below asks for at least 8 characters, one upper-case letter, one digit
        /// and one special character, and forbids the username. Secret1! has 8 characters with S, 1
        /// and ! and passes. Sec1! is only 5 long, secret1! has no capital, Secretly! has no digit
        /// and Secret12 has no special character. The last password equals its username apart from
        /// case and the surrounding spaces, and it is expected to be refused.
        /// </summary>
        [Theory]
        [InlineData("Secret1!", "jo", true)]
        [InlineData("Sec1!", "jo", false)]
        [InlineData("secret1!", "jo", false)]
        [InlineData("Secretly!", "jo", false)]
        [InlineData("Secret12", "jo", false)]
        [InlineData("Jo.Smith1", " jo.smith1 ", false)]
        public void Passwords_follow_the_stored_policy(string password, string username, bool valid)
        {
            var store = new Store();
            // Values are strings because FindGlobalValue_Int and FindGlobalValue_Bool parse them
            // on each read.
            store.Global["PasswordMinimumLength"] = "8";
            store.Global["PasswordMinimumNumberOfUpperCaseLetters"] = "1";
            store.Global["PasswordMinimumNumberOfNumbers"] = "1";
            store.Global["PasswordMinimumNumberOfSpecialCharacters"] = "1";
            store.Global["PasswordCannotBeUserName"] = "true";

            // The third constructor argument is null, so IsPasswordValid has to work without it
            // for these rows to pass.
            Assert.Equal(valid, new SystemSettingRepository(store, new RefusingAuthoriser(), null).IsPasswordValid(password, username));
        }

        [Fact]
        public void An_unset_policy_accepts_any_password()
        {
            // With an empty store, every minimum reads as null and the username rule as its
            // default. The expected true shows that none of them rejects a one-character password
            // equal to its username.
            Assert.True(new SystemSettingRepository(new Store(), new RefusingAuthoriser(), null).IsPasswordValid("a", "a"));
        }

        [Fact]
        public void A_refused_guarded_setting_is_not_written()
        {
            var store = new Store();
            // The test expects Application_Url to be read from the ExternalURL key.
            store.Global["ExternalURL"] = "http://127.0.0.1/";
            var settings = new SystemSettingRepository(store, new RefusingAuthoriser(), null);

            // The refusing authoriser makes this assignment throw.
            Assert.Throws<NotAuthorisedException>(() => settings.Application_Url = "http://127.0.0.1:8080/");
            // Reading back succeeds even with the refusing authoriser and returns the seeded URL.
            // So the getter needs no authorisation, and the refused write changed nothing.
            Assert.Equal("http://127.0.0.1/", settings.Application_Url);
        }
    }
}
