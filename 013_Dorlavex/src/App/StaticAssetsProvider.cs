/*
 * Builds absolute URLs for brand assets by joining the application URL with paths from the current
 * brand. The URL is read lazily, and the brand is read once at construction.
 */
using Dorlavex.Branding;
using Shared.App;
using System;

namespace Dorlavex.App
{
	public class StaticAssetsProvider : IStaticAssetsProvider
	{
		/// <inheritdoc />
		public StaticAssetsProvider(IApplicationUrlProvider applicationUrlProvider, IBrandProvider brandProvider)
		{
			// The trailing slash is trimmed so that joining with "/" in GetAbsolutePath never
			// gives a double slash. A base ending in "/" and a path "img/logo.png" join as base +
			// "/img/logo.png".
			LazyBaseUrl = new Lazy<string>(() => applicationUrlProvider.ApplicationUrl.TrimEnd('/'));
			// The brand is fetched once here and reused for every URL.
			Brand = brandProvider.GetBrand();
		}

		private string BaseUrl => LazyBaseUrl.Value;
		private Brand Brand { get; }
		private Lazy<string> LazyBaseUrl { get; }

		public string GetEmailLogoUrl()
		{
			return GetAbsolutePath(Brand.Core.Assets.GetEmailLogo());
		}

		private string GetAbsolutePath(string relativePath)
		{
			return $"{BaseUrl}/{relativePath}";
		}
	}
}
