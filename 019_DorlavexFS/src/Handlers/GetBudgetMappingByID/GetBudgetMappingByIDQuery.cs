/*
 * Input for the single budget mapping lookup: the mapping ID and whether its statistical streams
 * are attached.
 */
using System.Web;
using Shared.CQS;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetBudgetMappingByID
{
    public class GetBudgetMappingByIDQuery : IQuery<Models.BudgetMapping>
    {
        public int BudgetMappingID { get; set; }

        public bool IncludeDetails { get; set; }
    }
}
