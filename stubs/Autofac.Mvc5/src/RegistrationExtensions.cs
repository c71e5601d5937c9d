// Stand-in for Autofac.Integration.Mvc.RegistrationExtensions.RegisterControllers: registers every MVC controller
// type of the assemblies, one instance per dependency.
using System;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Autofac.Integration.Mvc
{
    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterControllers(
            this ContainerBuilder builder, params Assembly[] controllerAssemblies)
        {
            return builder.RegisterAssemblyTypes(controllerAssemblies)
                .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract
                    && t.Name.EndsWith("Controller", StringComparison.Ordinal));
        }
    }
}
