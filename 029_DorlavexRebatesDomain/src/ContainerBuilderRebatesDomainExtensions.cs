/*
 * Registers the domain's CQS handlers and two helper types with an Autofac container builder, so
 * that a lifetime scope can resolve them. Handlers are found by reflection over the executing
 * assembly. Any type that implements one of five generic handler interfaces is registered under
 * all of its interfaces, with one instance per lifetime scope.
 */
using Autofac;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Helpers;
using System.Linq;
using System.Reflection;


namespace Dorlavex.Rebates.Domain
{
    public static class ContainerBuilderRebatesDomainExtensions
    {
        public static void RegisterRebatesDomainComponents(this ContainerBuilder containerBuilder)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            // A type qualifies when any of its interfaces is a closed form of a listed open
            // generic. IsGenericType is checked first because GetGenericTypeDefinition throws on a
            // non-generic interface.
            containerBuilder.RegisterAssemblyTypes(executingAssembly)
                .Where(t => t.GetInterfaces().Any(i => i.IsGenericType &&
                                                       i.GetGenericTypeDefinition().EqualsOneOf(
                                                                                                   typeof(IAsyncQueryHandler<>),
                                                                                                   typeof(IAsyncQueryHandler<,>), 
                                                                                                   typeof(IAsyncCommandHandler<>),
                                                                                                   typeof(IAsyncCommandHandler<,>),
                                                                                                   typeof(ICommandHandler<>) 
                                                                                               )))
                .AsImplementedInterfaces()
                .InstancePerLifetimeScope();

            // The helpers are registered explicitly, each resolvable only through its interface,
            // one instance per lifetime scope.
            containerBuilder.RegisterType<SetGroupsHelper>().As<ISetGroupsHelper>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<SetBracketsHelper>().As<ISetBracketsHelper>().InstancePerLifetimeScope();
        }
    }
}
