namespace Dorlavex.Database.Options
{
	/// <summary>
	/// Reads, writes and deletes one typed value kept in the database's Options table.
	/// </summary>
	public interface IDatabaseOptionFacade<T>
	{
		void DeleteValue();
		T GetValue();
		void SetValue(T value);
	}
}
