using System;
using Autofac;

namespace Shared.App.Session
{
    /// <summary>
    /// Opens child scopes of the given scope in which the session (subdomain, user, session ID) is the
    /// one given instead of the web request's. Derived factories add registrations of their own
    /// (RegistrationOverrides), applied last so they replace earlier ones.
    /// </summary>
    public class ExplicitSessionScopeFactory : IExplicitSessionScopeFactory
    {
        public ExplicitSessionScopeFactory(ILifetimeScope currentScope)
        {
            CurrentScope = currentScope;
        }

        protected ILifetimeScope CurrentScope { get; }

        protected virtual Action<ContainerBuilder>[] RegistrationOverrides { get; } = new Action<ContainerBuilder>[0];

        public ILifetimeScope CreateNewScope(string subdomain, string username = null)
        {
            var isCloudy = CurrentScope.Resolve<IIsCloudy>();

            return CurrentScope.BeginLifetimeScope(builder =>
            {
                builder.RegisterInstance(new ExplicitSubdomainProvider(subdomain, isCloudy)).As<ISubdomainProvider>();
                builder.RegisterInstance(new ExplicitUsernameProvider(username)).As<IUsernameProvider>();
                builder.RegisterType<CurrentSession>().As<ICurrentSession>().InstancePerLifetimeScope();

                foreach (var registrationOverride in RegistrationOverrides)
                {
                    registrationOverride(builder);
                }
            });
        }
    }
}
