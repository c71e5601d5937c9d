/*
 * Rewrites the statement name held inside serialised query XML for every favourite and widget of
 * one database, changing only queries whose financial-statement ID matches the command. Handle
 * updates favourites first and then widgets. It changes the entities in place and does not save.
 * For a widget, both its QueryXml and the Query1 to Query3 nested queries in its Xml are checked.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Shared.CQS;
using Favourite = Dorlavex.Master.Entities.Favourite;
using Widget = Dorlavex.Master.Entities.Widget;

namespace Dorlavex.Master.Handlers.RenameStatement
{
	public class UpdateStatementNameInWidgetsAndFavourites : ICommandHandler<UpdateStatementNameInWidgetsAndFavouritesCommand>
	{
		public UpdateStatementNameInWidgetsAndFavourites(DbSet<Favourite> dbFavourites, DbSet<Widget> dbWidgets)
		{
			DbFavourites = dbFavourites ?? throw new ArgumentNullException(nameof(dbFavourites));
			DbWidgets = dbWidgets ?? throw new ArgumentNullException(nameof(dbWidgets));
		}

		private DbSet<Favourite> DbFavourites { get; }
		private DbSet<Widget> DbWidgets { get; }

		public void Handle(UpdateStatementNameInWidgetsAndFavouritesCommand command)
		{
			UpdateFavouriteReferences(command);
			UpdateWidgetReferences(command);
		}

		/// <summary>
		/// Only when the parsed view's financial-statement ID equals statementId is the name set
		/// and the XML serialised again. If parsing gives null or the ID differs, the original
		/// string is returned unchanged.
		/// </summary>
		private static string RenameStatementInQueryXml(string xml, int statementId, string newStatementName)
		{
			var queryXml = QueryXml.FromXml(xml);
			if (queryXml?.View?.FinancialStatement?.StatementID == statementId)
			{
				queryXml.View.FinancialStatement.StatementName = newStatementName;
				return queryXml.ToString();
			}

			return xml;
		}

		/// <summary>
		/// The caller reads the ID through null-propagation, and a null int? never equals
		/// statementID. So the member path below is dereferenced only when every part of it was
		/// present.
		/// </summary>
		private static void UpdateStatementName(WidgetXml.NestedQuery widgetXmlQuery, int? statementIDInQueryXml, int statementID, string newStatementName)
		{
			if (statementIDInQueryXml == statementID)
			{
				widgetXmlQuery.Query.View.FinancialStatement.StatementName = newStatementName;
			}
		}

		/// <summary>
		/// The filter runs in the database when the result is enumerated. The returned entities are
		/// tracked, which is how the assignments in the update loops take effect.
		/// </summary>
		private IEnumerable<Favourite> GetFavouritesForDatabase(int databaseId)
		{
			return DbFavourites.Where(favourite => favourite.DatabaseID == databaseId);
		}

		private IEnumerable<Widget> GetWidgetsForDatabase(int databaseId)
		{
			return DbWidgets.Where(widget => widget.DatabaseID == databaseId);
		}

		private void UpdateFavouriteReferences(UpdateStatementNameInWidgetsAndFavouritesCommand command)
		{
			foreach (var favourite in GetFavouritesForDatabase(command.DatabaseID))
			{
				favourite.Xml = RenameStatementInQueryXml(favourite.Xml, command.StatementID, command.NewStatementName);
			}
		}

		private void UpdateWidgetReferences(UpdateStatementNameInWidgetsAndFavouritesCommand command)
		{
			foreach (var widget in GetWidgetsForDatabase(command.DatabaseID))
			{
				widget.QueryXml = RenameStatementInQueryXml(widget.QueryXml, command.StatementID, command.NewStatementName);

				var widgetXml = WidgetXml.FromXml(widget.Xml);

				var query1 = widgetXml?.Query1;
				var query2 = widgetXml?.Query2;
				var query3 = widgetXml?.Query3;

				UpdateStatementName(query1, query1?.Query?.View?.FinancialStatement?.StatementID, command.StatementID, command.NewStatementName);
				UpdateStatementName(query2, query2?.Query?.View?.FinancialStatement?.StatementID, command.StatementID, command.NewStatementName);
				UpdateStatementName(query3, query3?.Query?.View?.FinancialStatement?.StatementID, command.StatementID, command.NewStatementName);

				// The widget Xml is serialised again even when none of the three nested queries
				// matched.
				widget.Xml = widgetXml.ToString(false);
			}
		}
	}
}
