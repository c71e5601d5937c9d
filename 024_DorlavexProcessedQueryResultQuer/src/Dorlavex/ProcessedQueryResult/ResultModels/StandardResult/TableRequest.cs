/*
 * A plain property holder for one table request, with no logic beyond default values; callers set
 * its fields and other code reads them.
 */
using System.Collections.Generic;

namespace Dorlavex.ProcessedQueryResult.ResultModels.StandardResult
{
    public class TableRequest
    {
        public TableRequest()
        {
            // Starts empty rather than null so entries can be added at once, though the public
            // setter can still replace it with null.
            levelFilters = new Dictionary<int, string>();
        }

        /// <summary>
        /// The only flag that defaults to true.
        /// </summary>
        public bool useCustomSortOrder { get; set; } = true;

        public bool keysOnly { get; set; }

        public int? level { get; set; }
        public Dictionary<int, string> levelFilters { get; set; }

        public bool noCache { get; set; }
        public int requestNumber { get; set; }
        public int skip { get; set; }
        public string sortColumn { get; set; }
        public bool sortDescending { get; set; }
        public int take { get; set; }
        public bool withKeys { get; set; }
    }
}
