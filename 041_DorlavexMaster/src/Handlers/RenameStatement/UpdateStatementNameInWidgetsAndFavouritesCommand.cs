/*
 * Names the statement to rename, its new name and the database whose favourites and widgets are
 * scanned.
 */
namespace Dorlavex.Master.Handlers.RenameStatement
{
	public class UpdateStatementNameInWidgetsAndFavouritesCommand
	{
		public int DatabaseID { get; set; }
		public string NewStatementName { get; set; }
		public int StatementID { get; set; }
	}
}
