/*
 * Summary view of a connector for listings. Schedule has no storage of its own: it is parsed from
 * RawSchedule by Schedule.FromJson on every read.
 */
using System;
using System.Collections.Generic;
using Shared.Models;

namespace Dorlavex.Master.Connectors
{
	public class ConnectorSummaryDto
	{
		public int ID { get; set; }

		public string? Name { get; set; }

		public string? Description { get; set; }

		public DateTimeOffset? NextRun { get; set; }
		public DateTimeOffset? LastSuccessfulRun { get; set; }

		public string? RawSchedule { get; set; }
		public Schedule Schedule => Schedule.FromJson(RawSchedule);

		public int? SolutionID { get; set; }

		public ICollection<SimpleConnectorDto>? TriggeredBy { get; set; }
	}
}
