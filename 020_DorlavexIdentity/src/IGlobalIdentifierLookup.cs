namespace Dorlavex.Identity
{
    /// <summary>
    /// Converts database ids to and from the identifiers the API exposes, and says for each kind of
    /// id which form is written out.
    /// </summary>
    public interface IGlobalIdentifierLookup
    {
        int ToID<T>(string value) where T : IGlobalIdentifiable<T, int>;
        string ToGlobalId<T>(int value) where T : IGlobalIdentifiable<T, int>;
        bool IsExpectedFormat<T>(string globalIdentifier) where T : IGlobalIdentifiable<T, int>;

        IIdentifierLookup<UserId, UserGuid> UserIdLookup { get; }
        Format UserIdWriteFormat { get; }
        IIdentifierLookup<DatabaseId, DatabaseGuid> DatabaseIdLookup { get; }
        Format DatabaseIdWriteFormat { get; }
        IIdentifierLookup<StatementId, StatementGuid> StatementIdLookup { get; }
        Format StatementIdWriteFormat { get; }
    }
}
