/*
 * Holds a read-only copy of a database's ID, display name, type and finance flag, fixed at
 * construction.
 */
namespace Dorlavex.ViewModels
{
	public class DatabaseViewModel
	{
		public DatabaseViewModel(Dorlavex.Models.Master.Database database)
		{
			ID = database.ID;
			DisplayName = database.DisplayName;
			Type = database.Type;
			IsFinance = database.IsFinance;
		}

		public int ID { get; }
		public string DisplayName { get; }
		public string Type { get; }
		public bool IsFinance { get; }
	}
}
