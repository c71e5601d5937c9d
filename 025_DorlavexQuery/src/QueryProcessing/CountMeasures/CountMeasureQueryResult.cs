/*
 * Output of the count-measure run: main and total result tables plus formatting strings.
 */
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class CountMeasureQueryResult
	{
		public List<string> Formatting { get; set; }

		public DataTable MainDataTable { get; set; }

		public DataTable TotalDataTable { get; set; }
	}
}
