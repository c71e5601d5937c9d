/*
 * Carries the inputs for a query whose result is a dictionary from cumulative periods to their
 * cumulative period queries; as a record, instances compare equal only when every property
 * matches, and the collection properties compare by reference.
 */
using System.Collections.Generic;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
    public record GetRulesQueryXmlsQuery : IQuery<Dictionary<Models.CumulativePeriod, Models.CumulativePeriodQueries>>
    {
        public string BasedOnDimension { get; set; }
        public string BasedOnLinkField { get; set; }
        public string BasedOnName { get; set; }
        public IEnumerable<Dorlavex.Database.Metadata.Dimension> Dimensions { get; set; }
        public IEnumerable<Dorlavex.Database.Metadata.Scalar> Scalars { get; set; }
        public IEnumerable<Dorlavex.Database.Metadata.Property> Properties { get; set; }
        public string Stream { get; set; }
        public bool Retrospective { get; set; }
        /// <summary>
        /// Nullable, so a threshold can be absent.
        /// </summary>
        public decimal? RetrospectiveThreshold { get; set; }
        public IEnumerable<GetRulesQueryXmlsQueryCriteria> Includes { get; set; }
        public IEnumerable<GetRulesQueryXmlsQueryCriteria> Excludes { get; set; }
        public string BracketBasis { get; set; }
        /// <summary>
        /// These three mirror the BasedOn properties above by name.
        /// </summary>
        public string ParentBasedOnDimension { get; set; }
        public string ParentBasedOnLinkField { get; set; }
        public string ParentBasedOnName { get; set; }
        public bool HasMultipleBrackets { get; set; }
        /// <summary>
        /// Typed as IList, unlike the other collections, so callers can index and count it.
        /// </summary>
        public IList<Models.CumulativePeriod> Periods { get; set; }
    }
}
