/*
 * Produces a "Browser Session" metric for one session: the user agent is parsed with UAParser's
 * default parser, and its device, OS, agent and raw string become the detail, tagged with the
 * session's user ID.
 */
using System;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using UAParser;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	public class BrowserMetricsGenerator : IMetricsGenerator
	{
		public BrowserMetricsGenerator(UserContext userContext, Session session, string userAgent)
		{
			Session = session;
			UserContext = userContext;
			UserAgent = userAgent;
		}

		private Session Session { get; set; }
		private string UserAgent { get; set; }
		private UserContext UserContext { get; set; }

		public MetricModel Generate()
		{
			var parser = Parser.GetDefault();
			// A null user agent is replaced with an empty string before parsing.
			var clientInfo = parser.Parse(UserAgent ?? "");
			var detail = new
			{
				clientInfo.Device,
				clientInfo.OS,
				UserAgent = clientInfo.UA,
				clientInfo.String
			};
			return new MetricModelBuilder()
				.WithName("Browser Session")
				.WithDetail(detail)
				.WithUserID(Session.UserID)
				.Build();
		}
	}
}
