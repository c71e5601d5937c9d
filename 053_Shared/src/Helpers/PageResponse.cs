using System.Collections.Generic;
using System.Linq;

namespace Shared.Helpers
{
    /// <summary>
    /// One page of results with the size of the whole result set before paging.
    /// </summary>
    public class PageResponse<T>
    {
        public PageResponse()
        {
            Results = new List<T>();
        }

        public PageResponse(IEnumerable<T> results, int totalCount)
        {
            // Materialised once, so a lazy mapping is not re-run on every read.
            Results = results?.ToList() ?? new List<T>();
            TotalCount = totalCount;
        }

        public IEnumerable<T> Results { get; set; }
        public int TotalCount { get; set; }
    }
}
