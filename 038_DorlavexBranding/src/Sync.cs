/*
 * Maps a brand name to its sync tool settings (CLI and GUI executable names, a data item file or
 * table prefix, a download page) through a static table built once.
 */
namespace Dorlavex.Branding
{
    public record Sync(string SyncCliExecutable, string SyncExecutable, string DataItemFileOrTablePrefix, string DownloadUrl)
    {
        /// <summary>
        /// Keys use the default ordinal comparer, so "dorlavex" does not match "Dorlavex".
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, Sync> s_map =
            new()
            {
                {
                    "Dorlavex",
                    new Sync("DorlavexSyncCLI.exe", "DorlavexSync.exe", "dorlavex_",
                        "https://help.example/wiki/spaces/userdoc/pages/589845")
                },
                {
                    "Brironix",
                    new Sync("SyncCLI.exe", "Sync.exe", "eda_",
                        "https://help.example/wiki/spaces/userdoc/pages/3134324916/EDA+downloads")
                }
            };

        internal static Sync FromName(string brandName)
        {
            // An unknown name throws KeyNotFoundException, and null throws ArgumentNullException.
            return Sync.s_map[brandName];
        }
    }
}
