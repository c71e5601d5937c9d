namespace Dorlavex.Query.MeasureFormatting
{
    /// <summary>
    /// The format string for a measure: the user's own for the database, else the database's.
    /// </summary>
    public interface IMeasureFormattingProvider
    {
        string FindForUserDatabaseOrDefault(string measure);
    }
}
