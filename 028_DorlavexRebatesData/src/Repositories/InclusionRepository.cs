/*
 * Restriction repository bound to the RBTMasterRestrictInclude table; all behaviour comes from
 * RestrictionRepository.
 */
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class InclusionRepository : RestrictionRepository, IInclusionRepository
    {
        public InclusionRepository(ISqlUnitOfWork unitOfWork, IMappingRepository mappingRepository) : base("RBTMasterRestrictInclude", unitOfWork, mappingRepository)
        {
        }
    }
}
