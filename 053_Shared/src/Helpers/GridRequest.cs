using System.Collections.Generic;

namespace Shared.Helpers
{
    /// <summary>
    /// A page of grid rows: the columns to return, an optional filter and whether rows are
    /// distinct, with the sorting and paging of <see cref="PageRequest"/>.
    /// </summary>
    public class GridRequest : PageRequest
    {
        public List<string> Columns { get; set; } = new List<string>();
        public Filter Filter { get; set; }
        public bool Distinct { get; set; }
    }
}
