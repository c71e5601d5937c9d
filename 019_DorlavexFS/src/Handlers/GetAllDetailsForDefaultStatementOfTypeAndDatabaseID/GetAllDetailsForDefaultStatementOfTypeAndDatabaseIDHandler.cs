/*
 * Fetches the details of the default statement of one type in one database and requires that they
 * all belong to a single statement. The entity set and the conversion of entities to models come
 * from the EntityTypeContext base class.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Shared.CQS;
using Dorlavex.FS.Entities;
using Shared;
using Shared.ContextHelpers;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Handlers.GetAllDetailsForDefaultStatementOfTypeAndDatabaseID
{
	internal class GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDHandler : EntityTypeContext<StatementDetail, EFStatementDetail>, IQueryHandler<GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery, IEnumerable<StatementDetail>>
	{
		public GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDHandler(DbSet<EFStatementDetail> statementDetailsDBSet) : base(statementDetailsDBSet)
		{
		}

		public IEnumerable<StatementDetail> Handle(GetAllDetailsForDefaultStatementOfTypeAndDatabaseIDQuery query)
		{
			var result = CreateModelsFromEntities(EntityDBSet.Where(sd => sd.Statement.IsDefault && sd.Statement.Type == query.StatementType && sd.Statement.DatabaseID == query.DatabaseID));
			// Grouping by StatementID counts the distinct statements among the details. Zero
			// details, whether there is no default statement or it has no details, or details
			// spread over two default statements, both give a count other than 1 and throw.
			if (result.GroupBy(d => d.StatementID).Count() != 1)
			{
				throw new Exception(string.Concat($"There is not exactly {1} default {query.StatementType} statement for Database ID {query.DatabaseID} in the system", "or there are no statement details defined."));
			}

			return result;
		}
	}
}
