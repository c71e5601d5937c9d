/*
 * Looks up a statement layout by name within one database and maps it to a model. Only the first
 * match is taken, and the query gives no ordering, so with duplicate names in one database which
 * match comes back is not fixed.
 */
using AutoMapper;
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class GetStatementLayoutByNameAndDatabaseIDHandler : IQueryHandler<GetStatementLayoutByNameAndDatabaseIDQuery, Models.StatementLayout>
    {
        private readonly DbSet<EFStatementLayout> _dbStatementLayouts;
        private readonly IMapper _mapper;

        public GetStatementLayoutByNameAndDatabaseIDHandler(DbSet<EFStatementLayout> dbStatementLayouts, IMapper mapper)
        {
            _dbStatementLayouts = dbStatementLayouts;
            _mapper = mapper;
        }

        public Models.StatementLayout Handle(GetStatementLayoutByNameAndDatabaseIDQuery query)
        {
            // With no match this is null, and that null is what the mapper receives.
            var matchingStatementLayout = _dbStatementLayouts.FirstOrDefault(statementLayout => statementLayout.Name == query.Name && statementLayout.DatabaseID == query.DatabaseID);
            return _mapper.Map<Models.StatementLayout>(matchingStatementLayout);
        }
    }
}
