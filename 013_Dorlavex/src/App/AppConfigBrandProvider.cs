using Dorlavex.Branding;
using System;
using System.Configuration;

namespace Dorlavex.App {
	public class AppConfigBrandProvider : IBrandProvider {
		const string BRAND_NAME_CONFIGURATION_KEY = "ApplicationBranding";

		/// <summary>
		/// The brand is read from configuration once per provider instance and then cached.
		/// </summary>
		Lazy<Brand> LazyBrand { get; } = new Lazy<Brand>(() => Brand.FromName(GetCurrentBrandName()));

		public Brand GetBrand() {
			return LazyBrand.Value;
		}

		static string GetCurrentBrandName() {
			// If the app setting is absent, the brand falls back to "Dorlavex".
			return ConfigurationManager.AppSettings[BRAND_NAME_CONFIGURATION_KEY] ?? "Dorlavex";
		}
	}
}
