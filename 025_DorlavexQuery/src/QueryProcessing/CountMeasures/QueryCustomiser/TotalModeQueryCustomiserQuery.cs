/*
 * Carries the inputs for total-mode customisation: the query XML to customise, the date that fixes
 * the current period, the defined period and database metadata used to resolve it, and the
 * formatting lookup for plain measures.
 */
using System;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.MeasureFormatting;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryCustomiser
{
    internal class TotalModeQueryCustomiserQuery : IQuery<TotalModeQueryCustomiserResult>
    {
        public DateTime CurrentDate { get; set; }

        public Dorlavex.QueryModels.QueryXml QueryXml { get; set; }

        public IMeasureFormattingProvider MeasureFormattingProvider { get; set; }

        public IDefinedPeriod DefinedPeriod { get; set; }

        public DatabaseMetadata DatabaseMetadata { get; set; }
    }
}
