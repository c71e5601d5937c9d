using Dorlavex.Master.Entities;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// Who counts as the super user and as privileged (super user or Partner licence), which lifts authorisation checks.
    /// </summary>
    public class SuperUserTests
    {
        [Theory]
        [InlineData("dorlavex", "Full", true, true)]
        [InlineData(" Dorlavex ", "Full", true, true)]
        [InlineData("jsmith", "Partner", false, true)]
        [InlineData("jsmith", "partner", false, false)]
        [InlineData("dorlavex2", "Full", false, false)]
        public void Super_user_and_privileged_rules(string username, string licence, bool superUser, bool privileged)
        {
            var user = new EFUser { Username = username, DorlavexLicence = licence };

            Assert.Equal(superUser, user.IsSuperUser());
            Assert.Equal(privileged, user.IsPrivilegedUser());
        }
    }
}
