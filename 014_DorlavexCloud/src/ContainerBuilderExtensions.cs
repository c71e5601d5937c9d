/*
 * Registers five internal cloud services with Autofac, each against its interface, with one shared
 * instance per lifetime scope; it must run on the ContainerBuilder before the container is built.
 */
using Autofac;
using Dorlavex.Autofac;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Contexts.Authorisers;
using Dorlavex.Cloud.Entities;

namespace Dorlavex.Cloud
{
    public static class ContainerBuilderExtensions
    {
        public static void RegisterInternalDorlavexCloudDependencies(this ContainerBuilder builder)
        {
            // FindConstructorsWith replaces Autofac's default lookup, which sees only public
            // constructors, with InternalConstructorFinder; every registration below repeats this
            // pattern.
            builder.RegisterType<UnauthenticatedOrganisationRepository>().As<IUnauthenticatedOrganisationRepository>()
                .FindConstructorsWith(InternalConstructorFinder.Instance)
                .InstancePerLifetimeScope();

            builder.RegisterType<UnauthenticatedUserContext>().As<IUnauthenticatedUserContext>()
                .FindConstructorsWith(InternalConstructorFinder.Instance)
                .InstancePerLifetimeScope();
            
            builder.RegisterType<OrganisationAuthoriser>().As<IOrganisationAuthoriser>()
                .FindConstructorsWith(InternalConstructorFinder.Instance)
                .InstancePerLifetimeScope();

            builder.RegisterType<LogContext>().As<ILogContext>()
                .FindConstructorsWith(InternalConstructorFinder.Instance)
                .InstancePerLifetimeScope();

            // Within one lifetime scope, every resolution of this cache returns the same object.
            builder.RegisterType<CloudUserProfileAndGroupsCache>().As<ICloudUserProfileAndGroupsCache>()
                .FindConstructorsWith(InternalConstructorFinder.Instance)
                .InstancePerLifetimeScope();
        }
    }
}
