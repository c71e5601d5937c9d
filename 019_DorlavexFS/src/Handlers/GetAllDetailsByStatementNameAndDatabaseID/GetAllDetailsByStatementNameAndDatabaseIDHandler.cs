/*
 * Returns the details of every statement that has the given name in the given database, mapped to
 * models.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Shared.CQS;
using Dorlavex.FS.Entities;
using AutoMapper;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetAllDetailsByStatementNameAndDatabaseID
{
	internal class GetAllDetailsByStatementNameAndDatabaseIDHandler : IQueryHandler<GetAllDetailsByStatementNameAndDatabaseIDQuery, IEnumerable<StatementDetail>>
	{
		public GetAllDetailsByStatementNameAndDatabaseIDHandler(DbSet<EFStatementDetail> statementDetailsSet, IMapper mapper)
		{
			StatementDetailsSet = statementDetailsSet;
			Mapper = mapper;
		}

		public IMapper Mapper { get; }
		public DbSet<EFStatementDetail> StatementDetailsSet { get; }

		public IEnumerable<StatementDetail> Handle(GetAllDetailsByStatementNameAndDatabaseIDQuery query)
		{
			// The filter goes through the Statement navigation property and runs in the query. No
			// IsDeleted or uniqueness condition applies, so details from every statement matching
			// the name are returned together.
			IQueryable<EFStatementDetail> statementDetailsQueryable = StatementDetailsSet.Where(sd => sd.Statement.Name == query.StatementName && sd.Statement.DatabaseID == query.DatabaseID);
			// Mapping the queryable into a List enumerates it, which runs the query at this point.
			return Mapper.Map<List<StatementDetail>>(statementDetailsQueryable);
		}
	}
}
