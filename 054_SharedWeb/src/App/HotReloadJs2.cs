/*
 * Switch for Vite dev-server script URLs; Enabled always returns false.
 */
namespace Shared.Web.App
{
    public static class HotReloadJs2
    {
        public const string VITE_SERVER_URL = "http://localhost:8173";
        public static bool Enabled()
        {
            return false;
        }
    }
}
