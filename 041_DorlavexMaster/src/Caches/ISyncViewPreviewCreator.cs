/*
 * Turns a SqlPreviewQuery into a SqlPreviewView.
 */
using Dorlavex.Master.Handlers.SqlPreview;

namespace Dorlavex.Master.Caches
{
    public interface ISyncViewPreviewCreator
    {
        SqlPreviewView CreateView(SqlPreviewQuery query);
    }
}
