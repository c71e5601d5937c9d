/*
 * Holds the whole shape of one count-measure query: target database, restriction, dimension and
 * stream, period, the measure and property columns to output, and the scalars and selections they
 * need. The collection properties start empty, while OverallQueryPeriod and QueryFlags start null
 * until assigned. SetCommonPropertiesForStructure fills CurrentDateTime and DatabaseName and reads
 * Restriction while doing so, so Restriction must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryColumns;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using QueryModels = Dorlavex.QueryModels;


namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class OverallQueryStructure
    {
        internal DateTime CurrentDateTime { get; set; }
        internal string DatabaseName { get; set; }

        internal QueryModels.RestrictionXml Restriction { get; set; }

        internal int DimensionID { get; set; }

        internal int StreamID { get; set; }

        internal OverallQueryPeriod OverallQueryPeriod { get; set; }

        internal IList<MeasureColumn> MeasureColumns { get; set; } = new List<MeasureColumn>();

        internal IList<PropertyColumn> PropertyColumns { get; set; } = new List<PropertyColumn>();

       
        internal ScalarCollection RequiredScalars { get; set; } = new ScalarCollection();

        internal EntitySelections RequiredSelections { get; set; } = new EntitySelections();

        /// <summary>
        /// Filtered on every read, so it reflects RequiredScalars as it is at that moment;
        /// MeasureScalars works the same way.
        /// </summary>
        internal IEnumerable<Scalar> CountScalars
        {
            get
            {
                return RequiredScalars.Scalars
                    .Where(s => s.Type == Scalar.ScalarType.Count);
            }
        }

        internal IEnumerable<Scalar> MeasureScalars
        {
            get
            {
                return RequiredScalars.Scalars
                    .Where(s => s.Type == Scalar.ScalarType.Measure);
            }
        }

        public IQueryFlags QueryFlags { get; set; }
    }
}
