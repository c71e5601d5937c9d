using InstallerLib;
using Shared.Exceptions;
using TelsaTra.Controller;
using TelsaTra.Controller.Actions;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    public class ApplyLicenceActionTests
    {
        /// <summary>
        /// Configuration reads no result from the action, so a key LicenceHelper refuses must end the step with an
        /// exception (the installing page shows it), before anything reaches the database.
        /// </summary>
        [Fact]
        public void A_refused_key_throws_before_the_database_is_touched()
        {
            var entered = new DorlavexMasterDetails { LicenceCompanyName = "Acme", LicenceUserCount = "10", LicenceKey = "not-a-licence-key" };
            // Nothing listens here: reaching the server would fail with a SqlException instead.
            var server = new SQLUtilities.SQLConnectionDetails { ServerName = "127.0.0.1,1", IsUsingIntegratedSecurity = true };
            var action = new ApplyDorlavexMasterLicenceAction("Master1", new DorlavexMasterDetails(), entered, server);

            Assert.Throws<NotValidException>(() => action.Run());
        }
    }
}
