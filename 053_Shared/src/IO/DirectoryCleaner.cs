using System;
using System.IO;
using System.Linq;

namespace Shared.IO
{
    /// <summary>
    /// Clears out old content below a folder; the folder itself always stays.
    /// </summary>
    public class DirectoryCleaner
    {
        /// <summary>
        /// With deleteContents, files last written before olderThan (UTC) are deleted, at every depth.
        /// With deleteChildDirs, sub-folders left empty are deleted too, unless written to since olderThan.
        /// A file or folder that is in use is left for the next run.
        /// </summary>
        public void Clean(DirectoryInfo directory, bool deleteChildDirs, bool deleteContents, DateTime olderThan)
        {
            if (!directory.Exists)
                return;

            foreach (var child in directory.GetDirectories())
            {
                Clean(child, deleteChildDirs, deleteContents, olderThan);

                if (deleteChildDirs && !child.EnumerateFileSystemInfos().Any() && child.LastWriteTimeUtc < olderThan)
                {
                    TryDelete(() => child.Delete());
                }
            }

            if (deleteContents)
            {
                foreach (var file in directory.GetFiles().Where(f => f.LastWriteTimeUtc < olderThan))
                {
                    TryDelete(() => file.Delete());
                }
            }
        }

        private static void TryDelete(Action delete)
        {
            try
            {
                delete();
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
