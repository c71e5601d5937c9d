/*
 * Summarises dashboard content into one "Count of Dashboards" metric dated to the current UTC day.
 * Lines are counted by their Display value and widgets by Type, and query widgets have their
 * stored XML parsed to count view kinds and summary chart types. The widget list is fetched once
 * and handed to the three widget-based counters. GetQueryXmlForQueryWidgets is lazy, so each
 * counter that uses it parses the query XML again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.HealthCheck;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	public class DashboardMetricsGenerator : IMetricsGenerator
	{
		/// <summary>
		/// Bucket name used when a summary chart's SummaryType option is empty or whitespace.
		/// </summary>
		private const string NONE_SUMMARY_TYPE = "None";
		public DashboardMetricsGenerator(ILineContext lineContext, IWidgetContext widgetContext)
		{
			LineContext = lineContext;
			WidgetContext = widgetContext;
		}

		private ILineContext LineContext { get; }
		private IWidgetContext WidgetContext { get; }

		public MetricModel Generate()
		{
			// Date truncates to midnight UTC, so every run on the same day carries the same
			// moment.
			var moment = DateTime.UtcNow.Date;
			var widgets = WidgetContext.GetAll();

			return new MetricModelBuilder()
				.WithName("Count of Dashboards")
				.WithMoment(moment)
				.WithDetail(new
				{
					LineTypes = GetLineTypesMetric(),
					WidgetTypes = GetWidgetTypesMetric(widgets),
					QueryTypes = GetQueryTypesMetric(widgets),
					SummaryTypes = GetSummaryTypesMetric(widgets)
				})
				.Build();
		}

		private IDictionary<string, int> GetLineTypesMetric()
		{
			var lineTypesCount = new Dictionary<string, int>();
			// Null Display values group together and are added under the key "NULL".
			foreach (var lineGroup in LineContext.GetAll().GroupBy(l => l.Display))
				lineTypesCount.Add(lineGroup.Key ?? "NULL", lineGroup.Count());

			return lineTypesCount;
		}

		private IDictionary<string, int> GetQueryTypesMetric(IEnumerable<Widget> widgets)
		{
			var queryTypesCount = new Dictionary<string, int>();
			foreach (var query in GetQueryXmlForQueryWidgets(widgets))
			{
				var queryType = query.View.Kind;
				// Chart views are counted under Chart.Type rather than under "Chart", so the keys
				// mix view kinds and chart types.
				if (queryType == "Chart") queryType = query.Chart.Type;
				SetAndIncrement(queryTypesCount, queryType);
			}

			return queryTypesCount;
		}

		private IEnumerable<QueryXml> GetQueryXmlForQueryWidgets(IEnumerable<Widget> widgets)
		{
			return widgets
				.Where(w => w.Type == "Query")
				.Select(w => QueryXml.FromXml(w.QueryXml));
		}

		private IDictionary<string, int> GetSummaryTypesMetric(IEnumerable<Widget> widgets)
		{
			var summaryTypes = new Dictionary<string, int>();
			foreach (var query in GetQueryXmlForQueryWidgets(widgets))
			{
				// Only chart views whose chart type is "Summary" are counted; every other query
				// widget is ignored here.
				if (QueryIsASummaryChart(query))
				{
					var summaryType = query.Chart.Options["SummaryType"];
					// Example: summary charts with options "Sum", "" and "Sum" give {"Sum": 2,
					// "None": 1}.
					SetAndIncrement(summaryTypes, string.IsNullOrWhiteSpace(summaryType) ? NONE_SUMMARY_TYPE : summaryType);
				}
			}

			return summaryTypes;
		}

		private IDictionary<string, int> GetWidgetTypesMetric(IEnumerable<Widget> widgets)
		{
			var widgetTypesCount = new Dictionary<string, int>();
			foreach (var widget in widgets)
			{
				SetAndIncrement(widgetTypesCount, widget.Type);
			}

			return widgetTypesCount;
		}

		private bool QueryIsASummaryChart(QueryXml query)
		{
			return query.View.Kind == "Chart" && query.Chart.Type == "Summary";
		}

		/// <summary>
		/// Increments an existing key or starts it at 1; a widget with a null Type would arrive as
		/// a null key, which Dictionary does not accept.
		/// </summary>
		private void SetAndIncrement(IDictionary<string, int> dictionary, string value)
		{
			if (dictionary.ContainsKey(value))
				dictionary[value]++;
			else
				dictionary.Add(value, 1);
		}
	}
}
