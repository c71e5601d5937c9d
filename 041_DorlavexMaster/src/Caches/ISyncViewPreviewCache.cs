/*
 * Stores SQL previews and retrieves them by string ID. The top parameter is an int? defaulting to
 * default, which is null.
 */
using Dorlavex.Master.Handlers.SqlPreview;

namespace Dorlavex.Master.Caches
{
    public interface ISyncViewPreviewCache
    {
        SqlPreviewView RetrievePreview(string previewID);
        SqlPreviewView StorePreview(string schema, string sql, int? top = default);
    }
}
