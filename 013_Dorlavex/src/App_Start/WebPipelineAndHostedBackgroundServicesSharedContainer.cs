/*
 * Holds one lazily built Autofac container shared by the web pipeline and the background services;
 * it is built on the first access to Container and reused afterwards. Building starts from a
 * Microsoft service collection with HttpClient factory services, then adds Autofac registrations
 * and the MassTransit bus.
 */
using Microsoft.Extensions.DependencyInjection;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Master;
using Shared.App.Session;
using System;

namespace Dorlavex.App_Start {
	public class WebPipelineAndHostedBackgroundServicesSharedContainer {
		/// <summary>
		/// Lazy's default thread-safe mode makes concurrent first callers build the container only
		/// once.
		/// </summary>
		readonly Lazy<IContainer> _lazyContainer = new Lazy<IContainer>(() => BuildContainer());

		WebPipelineAndHostedBackgroundServicesSharedContainer() { }

		public static readonly WebPipelineAndHostedBackgroundServicesSharedContainer INSTANCE =
			new WebPipelineAndHostedBackgroundServicesSharedContainer();

		public IContainer Container {
			get { return _lazyContainer.Value; }
		}

		/// <summary>
		/// Returns a new Lazy on each call; the factory is resolved from the root container only
		/// when Value is first read.
		/// </summary>
		public static Lazy<IExplicitSessionScopeFactory> GetLazyExplicitScopeFactoryFromRootScope() {
			return new Lazy<IExplicitSessionScopeFactory>(() =>
				INSTANCE.Container.Resolve<IExplicitSessionScopeFactory>());
		}

		static IContainer BuildContainer() {
			var serviceCollection = new ServiceCollection();
			HttpClientFactoryServiceCollectionExtensions.AddHttpClient(serviceCollection);

			var builder = new AutofacServiceProviderFactory().CreateBuilder(serviceCollection);

			builder.RegisterPublicServices();

			builder.RegisterServiceLocatorAntiPattern();

			var massTransitConfig = MassTransitSection.INSTANCE;
			builder
				.RegisterInstance(massTransitConfig)
				.As<IMassTransitSection>()
				.SingleInstance();

			builder.RegisterMassTransitBus(massTransitConfig);

			return builder.Build();
		}
	}
}
