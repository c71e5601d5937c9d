/*
 * Registers the data components with an Autofac container: a ConnectionString obtained from the
 * registered IConnectionStringProvider, plus this assembly's types other than exceptions, exposed
 * through their interfaces, each with one instance per lifetime scope.
 */
using Autofac;
using Dorlavex.Rebates.CoreServices;
using System;

namespace Dorlavex.Rebates.Data
{
    public static class ContainerBuilderRebatesDataExtensions
    {
        public static void RegisterRebatesDataComponents(this ContainerBuilder containerBuilder)
        {
            // Each lifetime scope calls the provider once and then reuses that ConnectionString
            // for every resolution within the scope.
            containerBuilder.Register(c => c.Resolve<IConnectionStringProvider>().GetConnectionString())
                .As<ConnectionString>()
                .InstancePerLifetimeScope();

            var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            containerBuilder
                .RegisterAssemblyTypes(thisAssembly)
                .Where(t => !t.IsSubclassOf(typeof(Exception))) // Exclude exceptions
                .AsImplementedInterfaces()
                .InstancePerLifetimeScope();
        }
    }
}
