/*
 * Checks how explicit sessions are built, both directly through CurrentSession.CreateExplicit and
 * through a lifetime scope from ExplicitSessionScopeFactory.
 */
using Autofac;
using Shared.App;
using Shared.App.Session;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class CurrentSessionTests
    {
        [Theory]
        [InlineData(true, "acme")]
        [InlineData(false, null)]
        public void An_explicit_job_session_has_the_subdomain_only_on_the_cloud(bool isCloudy, string expectedSubdomain)
        {
            // Here the argument order is username then subdomain, the reverse of CreateNewScope
            // below. The subdomain is kept only when IIsCloudy says true.
            var session = CurrentSession.CreateExplicit("dorlavex", "acme", new ExplicitIsCloudy(isCloudy));

            Assert.Equal(expectedSubdomain, session.Subdomain);
            Assert.Equal("dorlavex", session.Username);
            // Every call gets its own SessionID, even with identical arguments.
            Assert.NotEqual(CurrentSession.CreateExplicit("dorlavex", "acme", new ExplicitIsCloudy(isCloudy)).SessionID, session.SessionID);
        }
    
        [Fact]
        public void An_explicit_scope_resolves_the_given_session()
        {
            var builder = new ContainerBuilder();
            // The scope factory's container needs an IIsCloudy; true keeps the subdomain.
            builder.RegisterInstance(new ExplicitIsCloudy(true)).As<IIsCloudy>();
            using (var container = builder.Build())
            using (var scope = new ExplicitSessionScopeFactory(container).CreateNewScope("acme", "ann"))
            {
                var session = scope.Resolve<ICurrentSession>();

                Assert.Equal("acme", session.Subdomain);
                Assert.Equal("ann", session.Username);
            }
        }
    }
}
