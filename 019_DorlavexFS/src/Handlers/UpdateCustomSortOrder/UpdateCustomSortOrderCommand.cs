/*
 * Command that carries a custom sort order model with its new values.
 */
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateCustomSortOrder
{
    public class UpdateCustomSortOrderCommand
    {
        public CustomSortOrder Updated { get; set; }
    }
}
