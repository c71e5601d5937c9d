/*
 * Loads a single project by id from the project repository and returns whatever it yields; the
 * handler adds no not-found check of its own.
 */
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    class GetProjectById : IGetProjectById, IAsyncQueryHandler<GetProjectByIdQuery, Project>
    {
        private IProjectRepository ProjectRepository { get; }

        public GetProjectById(IProjectRepository projectRepository)
        {
            ProjectRepository = projectRepository;
        }

        public async Task<Project> HandleAsync(GetProjectByIdQuery query)
        {
            return await ProjectRepository.GetByIdAsync(query.ProjectId);
        }
    }
    
    /// <summary>
    /// Query naming the one project id to load.
    /// </summary>
    public class GetProjectByIdQuery : IQuery<Project>
    {
        public GetProjectByIdQuery(int projectId)
        {
            ProjectId = projectId;
        }

        public int ProjectId { get; }
    }
}
