/*
 * Holds a collapse flag for a node, with child options keyed by string for nested levels.
 */
using System.Collections.Generic;

namespace Dorlavex.Exports.Workbooks
{
    public class CollapseOptions
    {
        public bool Collapse { get; set; }
        public Dictionary<string, CollapseOptions> ChildCollapseOptions { get; set; }
    }
}
