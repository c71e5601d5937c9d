using System.IO;

namespace Shared.Extensions
{
    public static class FileSystemExtensions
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

        /// <summary>
        /// Moves the file to <paramref name="destinationPath"/>, replacing a file already there.
        /// </summary>
        public static void MoveOrReplace(this FileInfo file, string destinationPath)
        {
            if (File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }
            file.MoveTo(destinationPath);
        }
    }
}
