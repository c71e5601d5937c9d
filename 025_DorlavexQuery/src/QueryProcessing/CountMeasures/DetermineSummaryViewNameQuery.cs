/*
 * Input to DetermineSummaryViewName: metadata to resolve names against, the period type ID and the
 * dimension names.
 */
using Dorlavex.Database.Metadata;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal class DetermineSummaryViewNameQuery : IQuery<string>
	{
		public DatabaseMetadata DatabaseMetadata { get; set; }

		public int QueryPeriodTypeId { get; set; }

		public IEnumerable<string> RequiredDimensions { get; set; }
	}
}
