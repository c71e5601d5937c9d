/*
 * Positional record that holds one string, PostBuildModifiedOn, and gets value equality from being
 * a record.
 */
using Newtonsoft.Json;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Models.BFP
{
	public record BudgetPublishResponse(string PostBuildModifiedOn);
}
