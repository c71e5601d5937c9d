/*
 * Checks who may open, use and administer the CRM. Use needs both the CRM licence flag and the CRM
 * profile setting, while the administrator settings allow administration without a licence. The
 * contexts have no database, so every refusal must happen before a query.
 */
using Dorlavex.CRM.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.CRM
{
    public class CRMLicenceTests
    {
        [Fact]
        public void A_user_with_the_CRM_setting_and_licence_may_use_the_CRM()
        {
            var crm = CRMTestUsers.Context(CRMTestUsers.User(settings: new[] { "DorlavexCRM" }));

            crm.AuthoriseAccess();
        }

        [Theory]
        [InlineData(false, "DorlavexCRM")]
        [InlineData(true, "Reports")]
        public void Without_the_licence_or_the_setting_the_CRM_is_refused(bool licence, string setting)
        {
            var user = CRMTestUsers.User(licence: licence, settings: new[] { setting });

            // Without skipInitialAuth the constructor itself refuses; with it, the same refusal
            // comes from the explicit AuthoriseAccess call.
            Assert.Throws<NotAuthorisedException>(() => CRMTestUsers.Context(user));
            Assert.Throws<NotAuthorisedException>(() => CRMTestUsers.Context(user, skipInitialAuth: true).AuthoriseAccess());
        }

        [Fact]
        public void An_administrator_without_a_licence_may_open_the_CRM_to_administer_it_but_not_use_it()
        {
            // The same settings that make this user an administrator do not replace the licence:
            // only administration succeeds.
            var crm = CRMTestUsers.Context(CRMTestUsers.User(licence: false, settings: new[] { "Administration", "Administration_DorlavexCRM", "DorlavexCRM" }));

            crm.AuthoriseAdministrator();
            Assert.Throws<NotAuthorisedException>(() => crm.AuthoriseAccess());
        }

        [Fact]
        public void Only_CRM_administrators_may_list_the_deleted_records()
        {
            var crm = CRMTestUsers.Context(CRMTestUsers.User(settings: new[] { "DorlavexCRM" }));

            // Listing deleted records needs administrator rights even for a licensed CRM user, and
            // is refused before the null database is reached.
            Assert.Throws<NotAuthorisedException>(() => crm.Deleted.GetAll(new PageRequest(), null));
        }
    }
}
