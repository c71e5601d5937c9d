/*
 * Tests membership ignoring case by applying ToLowerInvariant to both sides.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements
{
    internal class ValidationUtilities
    {
        internal static bool CaseInsensitiveContains(IEnumerable<string> collectionToCheck, string toCheck)
        {
            // A new set is built on every call. A null item in the collection, or a null toCheck,
            // throws.
            var set = new HashSet<string>(collectionToCheck.Select(item => item.ToLowerInvariant()));
            return set.Contains(toCheck.ToLowerInvariant());
        }
    }
}
