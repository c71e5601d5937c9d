/*
 * Extends the solution context and user transfer with operations on source links: listing the sync
 * sources linked to a solution entity and unlinking one of them.
 */
using System.Collections.Generic;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts.Internal.Interfaces
{
	internal interface IInternalSolutionContext : ISolutionContext, IEntityTypeContext<Solution, EFSolution>, IUserTransferrable
	{
		IEnumerable<EFSource> GetLinkedSourcesForSolution(EFSolution solutionEntity);
		void UnlinkSourceFromSolution(EFSource sourceEntity, EFSolution solutionEntity);
	}
}
