/*
 * Holds the per-level summaries in the order they were added.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.InternalResult
{
    public class SummaryResultsCollection
    {
        [JsonIgnore]
        public SummaryResult TopLevelResult => SummaryResultList.SingleOrDefault(res => res.Level == Constants.TopLevel);
        public List<SummaryResult> SummaryResultList { get; } = new List<SummaryResult>();
    }
}
