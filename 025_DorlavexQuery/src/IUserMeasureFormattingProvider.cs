namespace Dorlavex.Query
{
    /// <summary>
    /// A user's own format string for a measure of a database, or null when the user has none.
    /// </summary>
    public interface IUserMeasureFormattingProvider
    {
        string? CachedFindFormatStringForDatabaseUserMeasure(int databaseID, int userID, string measure);
    }
}
