/*
 * Soft-deletes a statement. It looks the statement up by the command's statement ID and sets
 * IsDeleted rather than removing the row.
 */
using System;
using System.Data.Entity;
using Dorlavex.FS.Entities;
using Shared.CQS;
using Dorlavex.FS.Models;
using Shared.ContextHelpers;

namespace Dorlavex.FS.Handlers.DeleteStatement
{
	public class DeleteStatementHandler : ICommandHandler<DeleteStatementCommand>
	{
		public DeleteStatementHandler(DbSet<EFStatement> dbSetStatement)
		{
			DbSetStatement = dbSetStatement ?? throw new ArgumentNullException(nameof(dbSetStatement));
		}

		private DbSet<EFStatement> DbSetStatement { get; }


		public void Handle(DeleteStatementCommand statement)
		{
			// The row is kept; only the flag changes, and it is persisted when the caller saves
			// the context.
			var statementEntity = DbSetStatement.FindOrThrowNotFound<EFStatement, Statement>(statement.Statement.ID);
			statementEntity.IsDeleted = true;
		}
	}
}
