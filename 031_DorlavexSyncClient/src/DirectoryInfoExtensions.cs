using System.IO;

namespace Dorlavex.Sync.Client
{
    internal static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Deletes every file and subdirectory in the directory, leaving it empty.
        /// </summary>
        public static void DeleteContents(this DirectoryInfo directory)
        {
            foreach (var file in directory.GetFiles())
            {
                file.Delete();
            }
            foreach (var subdirectory in directory.GetDirectories())
            {
                subdirectory.Delete(true);
            }
        }
    }
}
