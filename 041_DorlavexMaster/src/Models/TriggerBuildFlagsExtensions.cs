using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Helpers for reading and comparing build trigger flags.
    /// </summary>
    public static class TriggerBuildFlagsExtensions
    {
        public static IEnumerable<string> ToHumanReadableListOfFlags(this TriggerBuildFlagsEnum triggerBuildFlagsEnum)
        {
            // Flags ToString yields "B, A", which becomes ["A", "B"] after spaces are stripped and
            // the list is sorted. With no flags set it yields the zero name or "0".
            return triggerBuildFlagsEnum.ToString().Replace(" ", "").Split(',').OrderBy(flag => flag);
        }

        /// <summary>
        /// Removes the flags that might be set automatically during processing, masking them out. This can be used before comparing flags.
        /// </summary>
        public static TriggerBuildFlagsEnum MaskOutItemMightBeUpdatedBuildFlags(this TriggerBuildFlagsEnum source)
        {
            return source & ~(TriggerBuildFlagsEnum.ItemsMightBeUpdated_IfAllUnchangedThenSuggestLowerPriority
                | TriggerBuildFlagsEnum.ItemsMightBeUpdated_SuggestLowerPriority);
        }

        /// <summary>
        /// True when any bit is set.
        /// </summary>
        public static bool Any(this TriggerBuildFlagsEnum flags) => flags != 0;
    }
}
