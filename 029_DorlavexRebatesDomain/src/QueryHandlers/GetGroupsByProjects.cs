/*
 * Loads groups for several projects in one repository call and groups them into a lookup keyed by
 * each group's SetupID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetGroupsByProjects : IGetGroupsByProjects,
        IAsyncQueryHandler<GetGroupsByProjectsQuery, ILookup<int, Group>>
    {
        private IGroupRepository GroupRepository { get; }

        public GetGroupsByProjects(IGroupRepository groupRepository)
        {
            GroupRepository = groupRepository;
        }

        public async Task<ILookup<int, Group>> HandleAsync(GetGroupsByProjectsQuery query)
        {
            var groups = await GroupRepository.GetByProjectIdsAsync(query.ProjectIds);
            // SetupID holds the project id, as SetGroupsHelper sets it when inserting groups, so
            // lookup[projectId] yields that project's groups or an empty sequence.
            return groups.ToLookup(g => g.SetupID);
        }
    }
    
    public class GetGroupsByProjectsQuery : IQuery<ILookup<int, Group>>
    {
        public GetGroupsByProjectsQuery(IEnumerable<int> projectIds)
        {
            ProjectIds = projectIds;
        }

        public IEnumerable<int> ProjectIds { get; }
    }
}
