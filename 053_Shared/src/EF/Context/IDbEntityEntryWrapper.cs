/*
 * Contract for reloading a single tracked entity from the database.
 */
namespace Shared.EF.Context
{
    public interface IDbEntityEntryWrapper
    {
        void Reload();
    }
}
