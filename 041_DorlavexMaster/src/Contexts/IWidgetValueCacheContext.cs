/*
 * Reads and writes one cached string value per pair of user ID and widget ID.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IWidgetValueCacheContext
    {
        WidgetValueCacheValue FindCachedValue(int userId, int widgetId);

        void SetCachedValue(int userId, int widgetId, string value);
    }
}
