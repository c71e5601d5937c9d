/*
 * Filters and caps a full entity list after it leaves the cache. The cap is 100 unless
 * ReturnAllResults is set. The filter is a case-insensitive substring match on Name. The result
 * reports the cap, whether entities were cut, and the entities kept.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.ListEntities;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    internal static class GenerateListEntitiesResult
    {
        public static LegacyListEntitiesResult Generate(ICollection<DatabaseEntityResult> results, LegacyListEntitiesForDatabaseAndDimensionQuery query)
        {
            //Should only be used in Rebates/Dorlavex Advances Search to handle header footer issues.
            //Super legacy style limits and filtering.
            int limit = query.ReturnAllResults ? results.Count : 100;
            bool limited = false;

            // Without a filter, the input collection itself is passed on. It is only copied if it
            // is longer than the cap.
            var sortedResults = results;

            if (!string.IsNullOrWhiteSpace(query.Filter))
            {
                var filter = query.Filter.ToLower();
                var filteredResults = new List<DatabaseEntityResult>();
                var enumerator = results.GetEnumerator();
                // Collection stops at limit + 1 matches, because one extra item is enough to prove
                // there are more. For example, with a limit of 100 it gathers at most 101, and the
                // check below trims to 100 and sets Limited.
                while (filteredResults.Count < limit + 1 && enumerator.MoveNext())
                {
                    if (enumerator.Current.Name.ToLower().Contains(filter))
                    {
                        filteredResults.Add(enumerator.Current);
                    }
                }

                sortedResults = filteredResults;
            }

            // With ReturnAllResults the limit equals the input count, so this check never trims.
            if (sortedResults.Count > limit)
            {
                limited = true;
                sortedResults = sortedResults.Take(limit).ToList();
            }

            return new LegacyListEntitiesResult(limit, limited, sortedResults);
        }
    }
}
