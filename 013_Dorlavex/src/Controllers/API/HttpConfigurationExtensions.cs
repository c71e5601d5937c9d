/*
 * Builds a separate HttpConfiguration from an existing one, so a caller can change settings on the
 * copy without touching the original.
 */
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Models;

namespace Dorlavex.Controllers.API
{
	public static class HttpConfigurationExtensions
	{
		public static HttpConfiguration Copy(this HttpConfiguration configuration)
		{
			var otherData = new System.Web.Http.Controllers.HttpControllerSettings(configuration);
			// Reflection reaches the non-public constructor that takes a source configuration plus
			// its HttpControllerSettings, and passes the settings built just above.
			var configCopy = (HttpConfiguration)typeof(HttpConfiguration)
				.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(HttpConfiguration), typeof(System.Web.Http.Controllers.HttpControllerSettings) }, null)
				.Invoke(new object[] { configuration, otherData });

			return configCopy;
		}
	}
}
