/*
 * Summarises a database's use: status, schedule text, builds counted for a period, size in
 * megabytes and total build time.
 */
using Shared.Models;
using System;

namespace Dorlavex.Master.Models
{
	public class Usage
	{
		public int DatabaseId { get; set; }
		public string Name { get; set; }
		public DatabaseStatus Status { get; set; }
		public string Schedule { get; set; }
		public DateTime? LastSuccessfulBuildDuration { get; set; }
		public int NumberBuildsForPeriod { get; set; }
		public double SizeInMegabytes { get; set; }
		public TimeSpan TotalBuildTime { get; set; }
	}
}
