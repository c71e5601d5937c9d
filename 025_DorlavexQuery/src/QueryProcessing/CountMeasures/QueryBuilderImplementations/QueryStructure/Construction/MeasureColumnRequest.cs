/*
 * Carries the inputs for MeasureColumnFactory.Create. Period supplies the start and end IDs of
 * every scalar the column references. ReplacePlaceholders rewrites the measure source into the
 * base expression. DatabaseScalarMeasures lists the scalar measures whose names are searched for
 * in that source.
 */
using System.Collections.Generic;

using Dorlavex.Database.Metadata;
using Dorlavex.Query.QueryProcessing.CountMeasures.Measures;
using Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.Construction
{
	internal class MeasureColumnRequest
	{
		internal string Title { get; set; }

		internal Measure DatabaseMeasure { get; set; }

		internal ScalarCollection RequiredScalars { get; set; }

		internal int StreamId { get; set; }

		internal PeriodStartAndEnd Period { get; set; }

		internal IEnumerable<Measure> DatabaseScalarMeasures { get; set; }

		internal string Format { get; set; }

		internal MetadataLookupHelper LookupHelper { get; set; }

		internal ReplacePeriodBasedPlaceholders ReplacePlaceholders { get; set; }
	}
}
