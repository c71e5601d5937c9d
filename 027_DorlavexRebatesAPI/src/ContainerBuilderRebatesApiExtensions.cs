using System;
using System.Linq;
using System.Reflection;

using Autofac;

using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Instrumentation;
using GraphQL.Types;

using Dorlavex.Rebates.API.Mutations;
using Dorlavex.Rebates.API.MutationTypes;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.QueryHandlers;

namespace Dorlavex.Rebates.API
{
  /// <summary>
  /// Registers the rebate GraphQL schema, every graph type and mutation in this assembly, and the
  /// data loader and tracing plumbing in Autofac.
  /// </summary>
  public static class ContainerBuilderRebatesApiExtensions
  {
    public static void RegisterRebatesApiComponents(this ContainerBuilder containerBuilder)
    {
      // IServiceProvider is added only when none is registered yet, so a provider from the host
      // wins; the schema resolves graph types through it.
      // The provider outlives this resolve, so it holds the scope's own context, not 'c'; like any
      // IServiceProvider it gives null for a type the container does not hold (GraphQL's built-in types).
      containerBuilder.Register(c => new FuncServiceProvider(c.Resolve<IComponentContext>().ResolveOptional))
        .As<IServiceProvider>()
        .InstancePerDependency()
        .IfNotRegistered(typeof(IServiceProvider));

      // One schema per lifetime scope, so the graph types it resolves share that scope.
      containerBuilder.RegisterType<RebatesSchema>()
        .As<RebatesSchema>()
        .InstancePerLifetimeScope();

      var dataAssembly = Assembly.GetExecutingAssembly();
      RegisterTypes(containerBuilder, dataAssembly);

      // The accessor and DataLoaderDocumentListener share one scope so the listener dispatches the
      // same loader context the graph types fill during a request.
      containerBuilder.RegisterType<DataLoaderContextAccessor>()
        .As<IDataLoaderContextAccessor>()
        .InstancePerLifetimeScope();

      // A new listener per resolve; its activity field is static, so instances still share it.
      containerBuilder.RegisterType<TracingActivityListener>()
        .InstancePerDependency();

      containerBuilder.RegisterType<DataLoaderDocumentListener>()
        .InstancePerLifetimeScope();
    }

    /// <summary>
    /// Register these kinds of types as self:
    /// - all types that inherit from ObjectGraphType or InputObjectGraphType
    ///     (QueryTypes, MutationTypes, and InputTypes)
    /// - types deriving directly from ObjectGraphType&lt;&gt; or EnumerationGraphType&lt;&gt;,
    ///     such as ProjectType, that are used as dependencies.
    /// - all types that implement IMutation
    /// </summary>
    private static void RegisterTypes(
      ContainerBuilder containerBuilder, Assembly assembly)
    {
      // Add all ObjectGraphTypes & IMutations
      containerBuilder.RegisterAssemblyTypes(assembly)
        .Where(t => t.IsSubclassOf(typeof(ObjectGraphType)) ||
                    t.IsSubclassOf(typeof(InputObjectGraphType)) ||
                    t.BaseType is { IsGenericType: true } &&
                    t.BaseType.GetGenericTypeDefinition() is var genericBase &&
                    (genericBase == typeof(ObjectGraphType<>) ||
                     genericBase == typeof(EnumerationGraphType<>)) ||
                    t.GetInterfaces().Contains(typeof(IMutation)))
        .AsSelf()
        .InstancePerLifetimeScope();
    }
  }
}
