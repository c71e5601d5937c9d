namespace Shared.Helpers.FileSystem
{
    public interface IDirectoryCreator
    {
        /// <summary>
        /// Creates the directory and any missing parents; an existing directory is left as it is.
        /// </summary>
        void Create(string path);
    }
}
