/*
 * Plain data holder pairing an optional channel and branch with an optional collection of files.
 */
#nullable enable

using System.Collections.Generic;

namespace Dorlavex.Master.Models
{
    public class DorlavexAction
    {
        public string? Channel { get; set; }
        public string? Branch { get; set; }

        public IEnumerable<DorlavexActionFile>? Files { get; set; }
    }
}
