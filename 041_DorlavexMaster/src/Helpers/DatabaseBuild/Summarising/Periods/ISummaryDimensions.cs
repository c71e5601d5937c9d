/*
 * Contract for an enumerable set of dimensions with parent ID views and a concatenated ID form.
 */
using System.Collections;
using System.Collections.Generic;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    interface ISummaryDimensions
    {
        /// <summary>
        /// foreach can walk the set through this method by pattern, but LINQ cannot, because
        /// IEnumerable&lt;Dimension&gt; is not inherited.
        /// </summary>
        IEnumerator<Dimension> GetEnumerator();
        bool HasMaxNumberOfUniqueParents { get; }
        string ToConcatenatedIDs();
        IEnumerable<int> OrderedParentIDs { get; }
        IEnumerable<int> OrderedParentIDsOfChildrenOnly { get; }
    }
}
