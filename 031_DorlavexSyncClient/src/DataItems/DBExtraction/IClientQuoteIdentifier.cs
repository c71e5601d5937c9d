namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Quotes an identifier the way the database behind a connection expects.
    /// </summary>
    public interface IClientQuoteIdentifier
    {
        string GetForConnection(string dbType, string connectionString, string identifier);
    }
}
