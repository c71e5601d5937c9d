namespace Shared.Models
{
    /// <summary>
    /// Reads a database's current status by its ID.
    /// </summary>
    public interface IDatabaseStatusProvider
    {
        DatabaseStatus GetStatus(int id);
    }
}
