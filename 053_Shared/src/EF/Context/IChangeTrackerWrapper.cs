/*
 * Contract for asking whether tracked entities hold unsaved changes.
 */
namespace Shared.EF.Context
{
    public interface IChangeTrackerWrapper
    {
        bool HasChanges();
    }
}
