/*
 * Accepts a query for the count-measure engine only when its view mode is in the supported set and
 * it has count measures or count-measure selections.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;
using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	public static class CanRunCountMeasuresQuery
	{
		private static readonly ISet<string> SupportedModes = new HashSet<string> { "Period", "Total", "Variance", "Stream" };

		public static bool CanRun(Dorlavex.QueryModels.QueryXml query)
			=> SupportedModes.Contains(query.View.Mode) && (query.HasCountMeasures() || QueryXmlSelectionsHelper.HasCountMeasureSelections(query));
	}
}
