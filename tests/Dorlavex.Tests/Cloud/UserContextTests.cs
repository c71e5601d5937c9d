/*
 * Checks that an unknown username throws NotFoundException whose ID is that username, on a
 * UserContext built without its constructor.
 */
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Cloud.Contexts;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Cloud
{
    public class UserContextTests
    {
        [Fact]
        public void A_username_no_user_has_is_not_found()
        {
            var users = (UserContext)FormatterServices.GetUninitializedObject(typeof(UserContext));
            var unauthenticatedUsers = typeof(UserContext).Assembly.GetType("Dorlavex.Cloud.Contexts.IUnauthenticatedUserContext", true);
            // The dependency's interface is internal, so it is fetched by name and set on the
            // property's backing field; the AutoFake answers every call with a default, which the
            // test expects to mean no such user.
            typeof(UserContext).GetField("<UnauthenticatedUserContext>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(users, new AutoFake(unauthenticatedUsers).Object);

            Assert.Equal("nobody", Assert.Throws<NotFoundException>(() => users.GetByUsername("nobody")).ID);
        }
    }
}
