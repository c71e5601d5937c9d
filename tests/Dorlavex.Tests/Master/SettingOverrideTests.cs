/*
 * Reads master settings through a stub ISettingValueRepository whose global and current-user
 * values come from two dictionaries and whose database values are always null. A setting derived
 * from UserOverridableDorlavexMasterSetting takes the user's value when one exists, while
 * DorlavexRebatesWebUrlSetting reads only the global one.
 */
using System.Collections.Generic;
using Dorlavex.Master.Settings;
using Dorlavex.Master.Settings.TypedValues;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Master settings read through ISettingValueRepository: a user's value overrides the global one where the setting allows it.
    /// </summary>
    public class SettingOverrideTests
    {
        private class Values : ISettingValueRepository
        {
            public Dictionary<string, string> Global { get; } = new Dictionary<string, string>();
            public Dictionary<string, string> CurrentUser { get; } = new Dictionary<string, string>();

            /// <summary>
            /// A missing name returns null, the same as a setting that was never stored.
            /// </summary>
            public string GetGlobalSettingValueOrDefault(string name) => Global.TryGetValue(name, out var v) ? v : null;
            public T GetGlobalSettingValueOrDefault<T>(string name) => throw new System.NotSupportedException();
            public string GetCurrentUserSettingValueOrDefault(string name) => CurrentUser.TryGetValue(name, out var v) ? v : null;
            public T GetCurrentUserSettingValueOrDefault<T>(string name) => throw new System.NotSupportedException();
            public string GetDatabaseSettingValueOrDefault(string name, int databaseID) => null;
            public T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID) => throw new System.NotSupportedException();
        }

        /// <summary>
        /// A minimal overridable setting named Flag, so the override rule can be checked apart from
        /// any real setting.
        /// </summary>
        private class UserFlag : UserOverridableDorlavexMasterSetting<bool>
        {
            public UserFlag(ISettingValueRepository repository) : base(repository, "Flag") { }
            /// <summary>
            /// ValueAsBool converts whichever value won the override.
            /// </summary>
            public override bool TypedValue => ValueAsBool();
        }

        /// <summary>
        /// Per row: the user's value wins whenever it is present, even false over a global true;
        /// with neither value stored the flag reads false.
        /// </summary>
        [Theory]
        [InlineData("true", null, true)]
        [InlineData("true", "false", false)]
        [InlineData(null, "true", true)]
        [InlineData(null, null, false)]
        public void User_value_overrides_global(string global, string user, bool expected)
        {
            var values = new Values();
            if (global != null) values.Global["Flag"] = global;
            if (user != null) values.CurrentUser["Flag"] = user;

            Assert.Equal(expected, new UserFlag(values).TypedValue);
        }

        [Fact]
        public void Global_setting_ignores_the_users_value()
        {
            var values = new Values();
            values.Global["DorlavexRebatesWebUrl"] = "http://127.0.0.1/rebates";
            values.CurrentUser["DorlavexRebatesWebUrl"] = "http://127.0.0.1/other";

            Assert.Equal("http://127.0.0.1/rebates", new DorlavexRebatesWebUrlSetting(values).Value);
        }

        /// <summary>
        /// An absent or non-numeric stored value falls back to 5; '12' is used as stored.
        /// </summary>
        [Theory]
        [InlineData(null, 5)]
        [InlineData("many", 5)]
        [InlineData("12", 12)]
        public void Part_versions_limit_falls_back_to_five(string stored, int expected)
        {
            var values = new Values();
            if (stored != null) values.Global["SyncS3PartVersionsPerItemLimit"] = stored;

            Assert.Equal(expected, new SyncS3PartVersionsPerItemSetting(values).VersionsPerItemLimit);
        }
    }
}
