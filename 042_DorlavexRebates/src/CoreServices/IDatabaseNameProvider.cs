namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// Looks up a source database's name by its ID.
    /// </summary>
    public interface IDatabaseNameProvider
    {
        string GetName(int databaseID);
    }
}
