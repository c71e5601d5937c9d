/*
 * Lists an item's "{itemName}.*.psv" files anywhere under a directory, ordered by numeric part
 * index. The directory is created when absent, so the search returns nothing instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dorlavex.Master.Contexts.Item.Storage.Utilities
{
    internal static class FileSystemIOUtils
    {
        public static IEnumerable<FileInfo> GetCurrentFileParts(string itemName, string currentSourceDirectoryPath)
        {
            if (!Directory.Exists(currentSourceDirectoryPath))
            {
                Directory.CreateDirectory(currentSourceDirectoryPath);
            }

            var directory = new DirectoryInfo(currentSourceDirectoryPath);
            return directory.GetFiles($"{itemName}.*.psv", SearchOption.AllDirectories)
                .AsEnumerable()
                .OrderBy(fi => PartFileNameUtilities.GetPartIndex(fi.Name));
        }
    }
}
