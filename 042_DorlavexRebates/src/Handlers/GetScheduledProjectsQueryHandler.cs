/*
 * Returns the projects of one database that are active and have a schedule assigned, filtering the
 * injected Entity Framework set by those three conditions.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
    public class GetScheduledProjectsQueryHandler : IQueryHandler<GetScheduledProjectsQuery, IEnumerable<RBTSetup>>
    {
        private readonly DbSet<RBTSetup> _dbProjects;

        public GetScheduledProjectsQueryHandler(DbSet<RBTSetup> dbProjects)
        {
            _dbProjects = dbProjects;
        }

        public IEnumerable<RBTSetup> Handle(GetScheduledProjectsQuery query)
        {
            // Where on the DbSet is deferred, so the filter runs against the database each time
            // the result is enumerated.
            return _dbProjects.Where(project => project.ScheduleID != null && project.IsActive && project.DatabaseId == query.DatabaseId);
        }

    }
}
