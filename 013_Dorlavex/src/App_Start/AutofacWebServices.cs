/*
 * Registers App.CloudOrganisationResolver as the ICloudOrganisationProvider, one instance per
 * lifetime scope. NonWebScopeFactory hands that registration to its ExplicitSessionScopeFactory
 * base as its single registration override, built from the scope it was given.
 */
using Autofac;
using Shared.App.Session;

namespace Dorlavex.App_Start
{
	internal static class NonWebRegistrationExtensions
	{
		public static void RegisterAbsentHttpContextOverrides(this ContainerBuilder builder)
		{
			builder
				.RegisterType<App.CloudOrganisationResolver>()
				.As<ICloudOrganisationProvider>()
				.InstancePerLifetimeScope();
		}
	}

	internal class NonWebScopeFactory : ExplicitSessionScopeFactory
	{
		public NonWebScopeFactory(ILifetimeScope currentScope) : base(currentScope)
		{
		}

		protected override System.Action<ContainerBuilder>[] RegistrationOverrides
		{
			get;
		} = new System.Action<ContainerBuilder>[] { NonWebRegistrationExtensions.RegisterAbsentHttpContextOverrides };
	}
}
