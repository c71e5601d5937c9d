namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// Gives the source database service of one database, chosen by its ID.
    /// </summary>
    public interface ISourceDatabaseServiceFactory
    {
        ISourceDatabaseService Create(int databaseID);
    }
}
