/*
 * Returns whatever the project repository's GetAllAsync yields, with no filtering, ordering or
 * paging added here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GetAllProjects : IGetAllProjects
    {
        public GetAllProjects(IProjectRepository projectRepository)
        {
            ProjectRepository = projectRepository;
        }

        private IProjectRepository ProjectRepository { get; }

        /// <summary>
        /// Exceptions from the repository reach the caller unchanged through the awaited task.
        /// </summary>
        public async Task<IEnumerable<Project>> HandleAsync()
        {
            return await ProjectRepository.GetAllAsync();
        }
    }
}
