/*
 * Builds a "Sync Sources and Items" metric dated to the current UTC day. Sources are listed by
 * name with their type, lock state, owner count and personal flag, the client name and version
 * from their latest log, and their items sorted by name with each item's sync settings. The Select
 * calls are lazy, so the per-source context queries run when Build serialises the detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	internal class SyncSourcesMetricsGenerator : IMetricsGenerator
	{
		public SyncSourcesMetricsGenerator(SourceContext sourceContext, IItemContext itemContext)
		{
			SourceContext = sourceContext;
			ItemContext = itemContext;
		}

		private IItemContext ItemContext { get; set; }
		private SourceContext SourceContext { get; set; }

		public MetricModel Generate()
		{
			var moment = DateTime.UtcNow.Date;

			return new MetricModelBuilder()
				.WithName("Sync Sources and Items")
				.WithMoment(moment)
				.WithDetail(new
				{
					Sources = GetSourceMetricsWithItems()
				})
				.Build();
		}

		/// <summary>
		/// Returned as dynamic so the anonymous shape can leave the method; the JSON serializer
		/// reads its properties at run time.
		/// </summary>
		private static dynamic GetItemMetricForItem(ItemDto item)
		{
			return new
			{
				item.Name,
				item.Type,
				item.IncrementalProcessType,
				item.LooksLikeBudgetData,
				item.SnapshotPeriod,
				item.ClientMetadata,
			};
		}

		private static dynamic GetItemMetrics(IEnumerable<ItemDto> items)
		{
			return items.OrderBy(i => i.Name).Select(GetItemMetricForItem);
		}

		private dynamic GetSourceMetricForSource(SourceDto source)
		{
			// When a source has no log, the null-conditional reads leave ClientName and
			// ClientVersion null instead of throwing.
			var sourceLog = SourceContext.GetLatestLogBySourceID(source.ID);
			return new
			{
				source.Name,
				source.Type,
				source.IsLocked,
				SourceOwnersCount = SourceContext.GetOwnersOfSource(source.ID).Count(),
				IsPersonalSource = source.IsAPersonalSource(),
				sourceLog?.ClientName,
				sourceLog?.ClientVersion,
				Items = GetItemMetrics(ItemContext.GetAllForSource(source.ID)),
			};
		}

		private IEnumerable<dynamic> GetSourceMetricsWithItems()
		{
			// Each source costs three further context calls: its latest log, its owners and its
			// items.
			return SourceContext.GetAll().OrderBy(s => s.Name).Select(GetSourceMetricForSource);
		}
	}
}
