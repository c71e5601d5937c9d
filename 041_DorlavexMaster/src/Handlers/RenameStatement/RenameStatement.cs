/*
 * Renames a statement through the statements service. It then rewrites the statement name stored
 * in favourite and widget XML for that statement's database, saves the master entities once, and
 * returns the statement read back after the rename. The existing statement is fetched first
 * because its DatabaseID limits which favourites and widgets the XML update scans.
 */
using Dorlavex.FS;
using Dorlavex.FS.Models;
using Dorlavex.Master.Entities;
using System.Data.Entity;
using Dorlavex.FS.Handlers.GetStatementByID;
using Shared.CQS;

namespace Dorlavex.Master.Handlers.RenameStatement
{
	public class RenameStatement : IQueryHandler<RenameStatementQuery, Statement>
	{
		internal RenameStatement(IStatementsService statementsService, IMasterEntities masterEntities, DbSet<Favourite> dbFavourites, DbSet<Widget> dbWidgets)
		{
			StatementsService = statementsService;
			MasterEntities = masterEntities;
			DbFavourites = dbFavourites;
			DbWidgets = dbWidgets;
		}

		private DbSet<Favourite> DbFavourites { get; }
		private DbSet<Widget> DbWidgets { get; }
		private IMasterEntities MasterEntities { get; }
		private IStatementsService StatementsService { get; }

		public Statement Handle(RenameStatementQuery query)
		{
			var existingStatement = StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(query.StatementID));
			StatementsService.RenameStatement.Handle(new RenameStatementCommand
			{
				NewStatementName = query.StatementName,
				Statement = existingStatement
			});

			new UpdateStatementNameInWidgetsAndFavourites(DbFavourites, DbWidgets).Handle(new UpdateStatementNameInWidgetsAndFavouritesCommand
			{
				StatementID = query.StatementID,
				NewStatementName = query.StatementName,
				DatabaseID = existingStatement.DatabaseID
			});

			// The edits to favourite and widget XML made on the tracked entities above are written
			// here, after both kinds have been updated.
			MasterEntities.SaveChanges();

			return StatementsService.GetStatementByID.Handle(new GetStatementByIDQuery(query.StatementID));
		}
	}
}
