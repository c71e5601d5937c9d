namespace Dorlavex.Models.Master
{
    /// <summary>
    /// A user's snapshot of one database's metadata (UserDatabaseMetadata).
    /// </summary>
    public interface IUserDatabaseMetadata
    {
    }
}
