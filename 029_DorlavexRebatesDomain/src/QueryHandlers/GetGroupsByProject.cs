/*
 * Returns the groups of one project by handing the query's ProjectId to the group repository and
 * passing its result straight back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetGroupsByProject : IGetGroupsByProject,
        IAsyncQueryHandler<GetGroupsByProjectQuery, IEnumerable<Group>>
    {
        private IGroupRepository GroupRepository { get; }

        public GetGroupsByProject(IGroupRepository projectRepository)
        {
            GroupRepository = projectRepository;
        }

        public async Task<IEnumerable<Group>> HandleAsync(GetGroupsByProjectQuery query)
        {
            return await GroupRepository.GetByProjectIdAsync(query.ProjectId);
        }
    }
    
    /// <summary>
    /// Query carrying the project id whose groups are wanted; it has no other state.
    /// </summary>
    public class GetGroupsByProjectQuery : IQuery<IEnumerable<Group>>
    {
        public GetGroupsByProjectQuery(int projectId)
        {
            ProjectId = projectId;
        }

        public int ProjectId { get; }
    }
}
