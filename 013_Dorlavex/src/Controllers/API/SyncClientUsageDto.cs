/*
 * Data holder for one client's usage of a source: its name, version and host, when it was last
 * used, and a count.
 */
using System;

namespace Dorlavex.Controllers.API
{
	public class SyncClientUsageDto
	{
		public int SourceID { get; set; }
		public string ClientName { get; set; }
		public string ClientVersion { get; set; }
		public string ClientHostname { get; set; }
		public DateTime LatestUsage { get; set; }
		public int Count { get; set; }
	}
}
