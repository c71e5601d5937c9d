/*
 * Lists the reserved grouping names: the parent code column followed by the sync reserved column
 * names, built as a new sequence on every read.
 */
using Shared.ContextHelpers;
using Dorlavex.Constants.Sync;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Constants
{
    public static class GroupingConstants
    {
        public const string CODE_COLUMN_NAME = "ParentDimensionEntityCode";

        public static IEnumerable<string> ReservedGroupingNames => new List<string> { CODE_COLUMN_NAME }.Concat(Dorlavex.Constants.Sync.Constants.RESERVED_COLUMN_NAMES);
    }
}
