using System.Collections.Generic;
using System.Linq;
using System.Web;
using Shared.CQS;
using System.Data.Entity;
using Shared.ContextHelpers;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.StatementLayout
{
    public class GetStatementLayoutsByDatabaseIDHandler : IQueryHandler<GetStatementLayoutsByDatabaseIDQuery, IEnumerable<Models.StatementLayout>>
    {
        private readonly DbSet<EFStatementLayout> _dbStatementLayouts;
        private readonly IMapper _mapper;

        public GetStatementLayoutsByDatabaseIDHandler(DbSet<EFStatementLayout> dbStatementLayouts, IMapper mapper)
        {
            // Dependencies are stored without null checks.
            _dbStatementLayouts = dbStatementLayouts;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public IEnumerable<Models.StatementLayout> Handle(GetStatementLayoutsByDatabaseIDQuery query)
        {
            // ToList runs the filter in the database, so mapping happens in memory; the Select is
            // lazy, so the mapping runs again each time the returned sequence is enumerated.
            return _dbStatementLayouts.Where(statementLayout => statementLayout.DatabaseID == query.DatabaseID).ToList().Select(statementLayout =>
            {
                return _mapper.Map<Models.StatementLayout>(statementLayout);
            });
        }

    }
}
