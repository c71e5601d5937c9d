/*
 * Builds the web application's container once, the way its start registers it, and checks it in
 * two ways. First, every component Autofac builds through a constructor must have at least one
 * constructor whose parameters can all be supplied. Second, a fixed list of controllers and
 * services must be registered. CanFill judges each parameter against the registry, so the check
 * needs no object to be constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using Dorlavex.Sync.Processing.Configuration;
using Xunit;

namespace Dorlavex.Tests.WebStart
{
    /// <summary>
    /// The web application's container as the start builds it (WebPipelineAndHostedBackgroundServicesSharedContainer):
    /// the registrations and the bus's consumers; the bus itself and its Web.config section are left out.
    /// </summary>
    public class ContainerTests
    {
        /// <summary>
        /// Built lazily once and shared by every test in the class. The bus's configuration section
        /// is registered as a fake instance, so the consumers can be registered without reading
        /// Web.config.
        /// </summary>
        private static readonly Lazy<IContainer> Container = new Lazy<IContainer>(() =>
        {
            var builder = new ContainerBuilder();
            builder.RegisterPublicServices();
            builder.RegisterServiceLocatorAntiPattern();
            builder.RegisterInstance(new Web.Fake<IMassTransitSection>().Object).As<IMassTransitSection>();
            Dorlavex.Sync.Processing.ContainerBuilderExtensions.RegisterConsumers(builder);
            return builder.Build();
        });

        [Fact]
        public void Every_component_built_by_constructor_has_a_constructor_the_container_can_fill()
        {
            var container = Container.Value;
            var unfillable = new List<string>();
            foreach (var registration in container.ComponentRegistry.Registrations)
            {
                // Only reflection-built components are checked, because delegate and instance
                // registrations have no constructor to inspect. Types in System namespaces are
                // skipped.
                if (!(registration.Activator is ReflectionActivator activator) || activator.LimitType.Namespace?.StartsWith("System") == true)
                    continue;
                // Parameters given at registration are kept in ReflectionActivator's private
                // _defaultParameters field. Reading that field lets a constructor argument
                // supplied this way count as filled.
                var configured = (IEnumerable<Parameter>)typeof(ReflectionActivator)
                    .GetField("_defaultParameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(activator);
                var constructors = activator.ConstructorFinder.FindConstructors(activator.LimitType);
                // A component passes if any one of its constructors can be filled. When none can,
                // the message names the distinct parameter types that failed across all of its
                // constructors.
                if (!constructors.Any(c => c.GetParameters().All(p => CanFill(container, p, configured))))
                    unfillable.Add(activator.LimitType.FullName + " lacks " + string.Join(", ", constructors
                        .SelectMany(c => c.GetParameters()).Where(p => !CanFill(container, p, configured)).Select(p => p.ParameterType.Name).Distinct()));
            }

            Assert.True(unfillable.Count == 0, string.Join(Environment.NewLine, unfillable));
        }

        [Theory]
        [InlineData(typeof(Dorlavex.Controllers.API.SourcesController))]
        [InlineData(typeof(Dorlavex.Controllers.API.SettingController))]
        [InlineData(typeof(global::Shared.App.Session.IOrganisationProvider))]
        [InlineData(typeof(global::Shared.App.IConnectionStringProvider))]
        [InlineData(typeof(Dorlavex.Controllers.API.IItemSessionSummaryProvider))]
        [InlineData(typeof(System.Web.HttpContextBase))]
        public void The_start_registers_the_controllers_and_the_services_they_take(Type service)
        {
            Assert.True(Container.Value.IsRegistered(service));
        }

        private static bool CanFill(IContainer container, ParameterInfo parameter, IEnumerable<Parameter> configured)
        {
            if (parameter.HasDefaultValue || configured.Any(p => p.CanSupplyValue(parameter, container, out _)))
                return true;
            var type = parameter.ParameterType;
            // Autofac supplies ILifetimeScope and IComponentContext itself. Types from MassTransit
            // namespaces are accepted without a registration, because the bus is not registered in
            // this container.
            if (type == typeof(ILifetimeScope) || type == typeof(IComponentContext) || type.Namespace?.StartsWith("MassTransit") == true)
                return true;
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                // Autofac resolves IEnumerable<T> even when nothing is registered for T, giving an
                // empty sequence, so this parameter always counts as filled.
                if (definition == typeof(IEnumerable<>))
                    return true;
                // Lazy<T> and Func<T> are filled when T is registered. Any other generic type
                // falls through and must be registered as a whole.
                if (definition == typeof(Lazy<>) || definition == typeof(Func<>))
                    return container.IsRegistered(type.GetGenericArguments()[0]);
            }
            return container.IsRegistered(type);
        }
    }
}
