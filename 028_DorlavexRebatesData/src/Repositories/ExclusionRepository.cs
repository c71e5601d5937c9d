/*
 * Restriction repository bound to the RBTMasterRestrictExclude table; all behaviour comes from
 * RestrictionRepository.
 */
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class ExclusionRepository : RestrictionRepository, IExclusionRepository
    {
        public ExclusionRepository(ISqlUnitOfWork unitOfWork, IMappingRepository mappingRepository) : base("RBTMasterRestrictExclude", unitOfWork, mappingRepository)
        {
        }
    }
}
