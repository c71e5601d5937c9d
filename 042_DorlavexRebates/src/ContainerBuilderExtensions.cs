/*
 * Registers the rebates services with an Autofac container builder; the public entry point runs
 * the core-services, API, data and domain groups in that order. The core group maps the
 * connection-string, database-name and source-database factory types to their interfaces, with one
 * instance per lifetime scope.
 */
using Autofac;
using Dorlavex.Master.Entities;
using Dorlavex.Rebates.API;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Data;
using Dorlavex.Rebates.Domain;
using Shared.Exceptions;

namespace Dorlavex.Rebates;

public static class ContainerBuilderExtensions
{
    public static void RegisterRebatesComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterCoreServicesComponents();
        containerBuilder.RegisterRebatesApiComponents();
        containerBuilder.RegisterRebatesDataComponents();
        containerBuilder.RegisterRebatesDomainComponents();
    }

    private static void RegisterCoreServicesComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterType<ConnectionStringProvider>().As<IConnectionStringProvider>()
            .InstancePerLifetimeScope();

        containerBuilder.RegisterType<DatabaseNameProvider>().As<IDatabaseNameProvider>()
            .InstancePerLifetimeScope();

        containerBuilder.RegisterType<SourceDatabaseServiceFactory>().As<ISourceDatabaseServiceFactory>()
            .InstancePerLifetimeScope();

        // IUser is built once per lifetime scope from the resolved authorisation user: a null user
        // throws NotFoundException, an AnonymousAuthorisationUser becomes an AnonymousRebatesUser,
        // and any other user is converted by User.FromAuthorisationUser.
        containerBuilder.Register(context =>
        {
            var authorisationUser = context.Resolve<IAuthorisationUserProvider>().AuthorisationUser;
            if (authorisationUser is null)
                throw new NotFoundException(typeof(IUser));

            return authorisationUser is AnonymousAuthorisationUser
                ? (IUser)new AnonymousRebatesUser()
                : User.FromAuthorisationUser(authorisationUser);
        }).As<IUser>().InstancePerLifetimeScope();
    }
}
