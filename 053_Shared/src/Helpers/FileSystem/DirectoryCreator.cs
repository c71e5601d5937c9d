/*
 * Implements IDirectoryCreator by passing the path straight to Directory.CreateDirectory.
 */
using System.IO;

namespace Shared.Helpers.FileSystem
{
    public class DirectoryCreator : IDirectoryCreator
    {
        public void Create(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
