using System.Reflection;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	/// <summary>
	/// The version of the web application, as reported to the health check.
	/// </summary>
	public static class ApplicationVersionInformation
	{
		public static string ApplicationVersion => typeof(ApplicationVersionInformation).Assembly.GetName().Version.ToString();
	}
}
