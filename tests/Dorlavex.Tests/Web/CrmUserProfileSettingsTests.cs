/*
 * Builds the real profile-settings context by reflection, over faked master entities and a licence
 * provider. It then hangs that context on an uninitialised master context and app context through
 * their lazy members. Finally it converts a user with ModelToCRMUser and reads the CRM user's
 * settings. Two stored settings, both on, show which one the licence switches off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.ProfileSettings;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The CRM user the app context hands to the CRM carries its profile settings with what its licence doesn't
    /// cover switched off (redacted), as the master's profile settings give them.
    /// </summary>
    public class CrmUserProfileSettingsTests
    {
        /// <summary>
        /// A DbSet over an in-memory array: its IQueryable and enumeration members are
        /// reimplemented to pass through to the array, so queries the context runs over the set
        /// read these rows.
        /// </summary>
        private class Settings : DbSet<ProfileSetting>, IQueryable<ProfileSetting>
        {
            private readonly IQueryable<ProfileSetting> _rows;
            public Settings(params ProfileSetting[] rows) { _rows = rows.AsQueryable(); }
            Type IQueryable.ElementType => _rows.ElementType;
            Expression IQueryable.Expression => _rows.Expression;
            IQueryProvider IQueryable.Provider => _rows.Provider;
            IEnumerator<ProfileSetting> IEnumerable<ProfileSetting>.GetEnumerator() => _rows.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => _rows.GetEnumerator();
        }

        [Fact]
        public void Settings_the_users_licence_does_not_cover_reach_the_crm_user_switched_off()
        {
            // The property getter is answered by its method name, get_ProfileSettings, with two
            // settings of profile 9, both on.
            var entities = AutoFake.Of<IMasterEntities>().On("get_ProfileSettings", _ => new Settings(
                new ProfileSetting { ID = 1, ProfileID = 9, Name = "CRM_EditAccount", Value = true },
                new ProfileSetting { ID = 2, ProfileID = 9, Name = "Dashboards", Value = true }));
#pragma warning disable CS0618 // the organisation's licence settings, given directly
            var licence = new LicenceRestrictedProfileSettingProvider(true, true);
#pragma warning restore CS0618
            // The context type is not public, so it is found by name and built with the entities,
            // null and the licence provider. GetType throws if the type is missing.
            var profileSettings = (IProfileSettingContext)Activator.CreateInstance(typeof(IProfileSettingContext).Assembly.GetType("Dorlavex.Master.Contexts.ProfileSettingContext", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { entities.Object, null, licence }, null);
            // The app context and its master context hold only the profile settings this path reads.
            var master = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            typeof(MasterContext).GetField("<LazyProfileSettings>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(master, new Lazy<IProfileSettingContext>(() => profileSettings));
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            // Here LazyMaster is reached as a non-public property and set through it.
            typeof(Dorlavex.AppContext).GetProperty("LazyMaster", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appContext, new Lazy<MasterContext>(() => master));

            // The user is on profile 9, which both rows belong to, and has CRMLicence false.
            var crmUser = appContext.ModelToCRMUser(new Dorlavex.Master.Models.User { ID = 3, ProfileID = 9, DorlavexLicence = "Full", CRMLicence = false });

            Assert.False(crmUser.ProfileSettings["CRM_EditAccount"]);
            Assert.True(crmUser.ProfileSettings["Dashboards"]);
        }
    }
}
