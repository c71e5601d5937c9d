/*
 * Query carrying a DatabaseId, typed to return a sequence of RBTSetup entities.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Dorlavex.Rebates.Entities;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
	public class GetScheduledProjectsQuery : IQuery<IEnumerable<RBTSetup>>
	{
		public int DatabaseId { get; set; }
	}
}
